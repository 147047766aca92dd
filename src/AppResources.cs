/*
 * The app's string resources. The pages import this namespace and read no member from it.
 */
namespace CyreLia.Resources
{
    public class AppResources
    {
    }
}
