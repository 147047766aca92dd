// Stand-in for LorsaRex.Runtime, the bridge to the phone's cellular engine, which isn't here. The
// engine is a plain text file, one item a line: group id, group name, item id, item name and value,
// separated by tabs. The setting LORSAREX_ENGINE names it; unset, engine.txt beside the binaries.
// Every call reads or writes that file; one that can't gives its HResult as the status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LorsaRex.Runtime
{
    public class LorsaRexGroup
    {
        public Int32 Id { get; set; }

        public String Name { get; set; }

        public LorsaRexItem[] Items { get; set; }
    }

    public class LorsaRexItem
    {
        public Int32 Id { get; set; }

        public String Name { get; set; }

        public String Value { get; set; }

        public Boolean IsValueModified { get; set; }
    }

    public class LorsaRexCellularBridge
    {
        private static LorsaRexCellularBridge gInstance;
        private Int32 gResult = 0;

        public LorsaRexGroup[] Groups { get; private set; }

        private static String EnginePath
        {
            get { return Environment.GetEnvironmentVariable("LORSAREX_ENGINE") ?? Path.Combine(AppContext.BaseDirectory, "engine.txt"); }
        }

        public static LorsaRexCellularBridge GetInstance()
        {
            if (null == gInstance)
            {
                gInstance = new LorsaRexCellularBridge();
                gInstance.GetGroupsAsync();
            }
            return gInstance;
        }

        public void DeInit()
        {
            gInstance = null;
        }

        public Int32 GetOperationResult()
        {
            return gResult;
        }

        // On failure the groups read before stay.
        public Task GetGroupsAsync()
        {
            List<String[]> lines = ReadEngine();
            if (null != lines)
            {
                Groups = lines.GroupBy(l => Int32.Parse(l[0])).Select(g => new LorsaRexGroup { Id = g.Key, Name = g.First()[1] }).ToArray();
            }
            return Task.CompletedTask;
        }

        public LorsaRexGroup GroupFromId(Int32 id)
        {
            return null == Groups ? null : Groups.FirstOrDefault(g => id == g.Id);
        }

        public Task GetItemsAsync(LorsaRexGroup group, Boolean refresh)
        {
            List<String[]> lines = ReadEngine();
            if (null != lines)
            {
                group.Items = lines.Where(l => group.Id == Int32.Parse(l[0])).Select(l => new LorsaRexItem { Id = Int32.Parse(l[2]), Name = l[3], Value = l[4] }).ToArray();
            }
            return Task.CompletedTask;
        }

        // Writes the items flagged modified into the engine and clears their flags.
        public Int32 SetGroup(LorsaRexGroup group)
        {
            List<String[]> lines = ReadEngine();
            if (null == lines) return gResult;
            foreach (LorsaRexItem item in group.Items.Where(i => i.IsValueModified))
            {
                foreach (String[] line in lines.Where(l => group.Id == Int32.Parse(l[0]) && item.Id == Int32.Parse(l[2])))
                {
                    line[4] = item.Value;
                }
                item.IsValueModified = false;
            }
            return Access(() => File.WriteAllLines(EnginePath, lines.Select(l => String.Join("\t", l))));
        }

        private List<String[]> ReadEngine()
        {
            List<String[]> lines = null;
            Access(() => lines = File.ReadAllLines(EnginePath).Where(l => "" != l.Trim()).Select(l => l.Split('\t')).ToList());
            return lines;
        }

        // Runs one access to the engine file and keeps its status: 0, or the failure's HResult.
        private Int32 Access(Action access)
        {
            try
            {
                access();
                gResult = 0;
            }
            catch (Exception ex)
            {
                gResult = ex.HResult;
            }
            return gResult;
        }
    }
}
