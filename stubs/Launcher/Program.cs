// Stand-in for the app's launcher and the phone's screen. It starts at the launcher's own page and
// reads lines from standard input: "open URI", "tap X" (a button by x:Name or Content), "pick N"
// (entry N of the page's list), "type NAME TEXT" (a text box) and "back". After each it prints the
// page and gives it focus; it ends at the end of its input or when the app ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Launcher
{
    public static class Program
    {
        public static void Main()
        {
            NavigationService phone = new NavigationService();
            Boolean ended = false;
            Application.Current.Exit += delegate { ended = true; };
            phone.Navigate(new Uri("/Launcher;component/MainPage.xaml", UriKind.Relative));
            String line;
            while (!ended && null != (line = Console.ReadLine()))
            {
                Do(phone, line);
                if (ended) break;
                Console.Write(Print(phone));
                (phone.Content as Control)?.Focus();
            }
        }

        public static void Do(NavigationService phone, String line)
        {
            String[] words = line.Trim().Split(' ', 3);
            List<FrameworkElement> shown = Shown(phone.Content as FrameworkElement);
            String word = words.ElementAtOrDefault(1);
            switch (words[0])
            {
                case "open":
                    phone.Navigate(new Uri(word, UriKind.Relative));
                    break;
                case "tap":
                    shown.OfType<ButtonBase>().FirstOrDefault(b => word == b.Name || word == b.Content as String)?.Tap();
                    break;
                case "pick":
                    shown.OfType<ListBox>().First().SelectedIndex = Int32.Parse(word);
                    break;
                case "type":
                    shown.OfType<TextBox>().First(b => word == b.Name).Text = words.ElementAtOrDefault(2) ?? "";
                    break;
                case "back":
                    phone.PressBackKey();
                    break;
            }
        }

        public static String Print(NavigationService phone)
        {
            StringBuilder screen = new StringBuilder("== " + phone.CurrentSource + "\n");
            foreach (FrameworkElement element in Shown(phone.Content as FrameworkElement))
            {
                if (element is TextBlock && !String.IsNullOrEmpty(((TextBlock)element).Text)) screen.AppendLine(((TextBlock)element).Text);
                if (element is RadioButton) screen.AppendLine((((RadioButton)element).IsChecked == true ? "(*) " : "( ) ") + ((RadioButton)element).Content);
                else if (element is ButtonBase) screen.AppendLine("[" + ((ButtonBase)element).Content + "]");
                if (element is TextBox) screen.AppendLine(element.Name + ": <" + ((TextBox)element).Text + ">");
                if (element is ListBox)
                {
                    ListBox list = (ListBox)element;
                    List<Object> items = list.Items;
                    for (Int32 i = 0; i < items.Count; i++)
                    {
                        Object text = null == list.DisplayMemberPath ? items[i] : items[i].GetType().GetProperty(list.DisplayMemberPath).GetValue(items[i]);
                        screen.AppendLine("  " + i + ". " + text);
                    }
                }
            }
            return screen.ToString();
        }

        // The visible elements of the page, in the order of its layout.
        private static List<FrameworkElement> Shown(FrameworkElement element)
        {
            List<FrameworkElement> shown = new List<FrameworkElement>();
            if (null != element && Visibility.Visible == element.Visibility)
            {
                shown.Add(element);
                shown.AddRange(element.Children.SelectMany(Shown));
            }
            return shown;
        }
    }
}
