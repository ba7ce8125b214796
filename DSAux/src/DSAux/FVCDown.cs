using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;

namespace DSAux
{
    internal class FVCDown
    {
        private class CountItem
        {
            public string FileId;
            public int CurCount;
            public int MaxCount;

            public CountItem(string fileId, int current, int max)
            {
                FileId = fileId;
                CurCount = current;
                MaxCount = max;
            }

            public CountItem(string line)
            {
                System.Text.StringBuilder fileid = new System.Text.StringBuilder();
                System.Text.StringBuilder count = new System.Text.StringBuilder();

                for (int i = 0; i < 40; i++)
                {
                    if ((i % 5) == 4)
                    {
                        count.Append(line[i]);
                    }
                    else
                    {
                        fileid.Append(line[i]);
                    }
                }

                FileId = fileid.ToString();
                CurCount = Convert.ToInt32(count.ToString().Substring(0, 4), 16);
                MaxCount = Convert.ToInt32(count.ToString().Substring(4), 16);
            }

            public override string ToString()
            {
                string realcount = string.Format("{0:x4}{1:x4}", CurCount, MaxCount);
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int i = 0; i < 8; i++)
                {
                    builder.Append(FileId.Substring(i * 4, 4));
                    builder.Append(realcount[i]);
                }
                return builder.ToString();
            }
        }

        private class CountFile
        {
            private string mFileName = null;

            public CountFile(string filename)
            {
                mFileName = filename;
                if (!File.Exists(mFileName))
                {
                    StreamWriter writer = File.CreateText(mFileName);
                    writer.Close();
                }
            }

            public List<CountItem> Load()
            {
                List<CountItem> result = new List<CountItem>();

                StreamReader reader = new StreamReader(mFileName);
                
                string line = null;
                while (true)
                {
                    line = reader.ReadLine();

                    if (line == null)
                    {
                        break;
                    }

                    if (line.Trim().Length == 40)
                    {
                        result.Add(new CountItem(line));
                    }
                }

                reader.Close();

                return result;
            }

            public void Save(List<CountItem> items)
            {
                StreamWriter writer = new StreamWriter(mFileName);
                foreach (CountItem item in items)
                {
                    writer.WriteLine(item.ToString());
                }
                writer.Close();
            }
        }

        private static string GetCodeBase()
        {
            return Path.GetDirectoryName(Assembly.GetAssembly(typeof(FVCDown)).Location);
        }

        public static int Run(string[] args)
        {
            try
            {
                if (args.Length != 3)
                {
                    return -1;
                }

                string fileId = args[0];
                int current = Convert.ToInt32(args[1]);
                int max = Convert.ToInt32(args[2]);

                Console.WriteLine(string.Format("FVCDown Params: {0}, {1}, {2}", fileId, current, max));
                CountFile file = new CountFile(GetCodeBase() + "\\.config\\FVCDown.config");
                List<CountItem> items = file.Load();
                int i = 0;

                int result = -1;

                //Special Check
                if ((current == -100) && (max == -100))
                {
                    for (i = 0; i < items.Count; i++)
                    {
                        CountItem item = items[i];
                        if (item.FileId == fileId)
                        {
                            return (item.CurCount << 16) + item.MaxCount;
                        }
                    }
                    return -1;
                }

                for (i = 0; i < items.Count; i++)
                {
                    CountItem item = items[i];
                    if (item.FileId == fileId)
                    {
                        if (item.MaxCount > max)
                        {
                            item.MaxCount = max;
                        }

                        if (item.CurCount < current)
                        {
                            item.CurCount = current;
                        }

                        if (item.CurCount < item.MaxCount)
                        {
                            item.CurCount++;
                            result = (item.CurCount << 16) + item.MaxCount;
                        }
                        else
                        {
                            result = -1;
                        }
                        break;
                    }
                }

                if (i == items.Count)
                {
                    CountItem item = new CountItem(fileId, current, max);
                    items.Add(item);
                    item.CurCount++;
                    result = (item.CurCount << 16) + item.MaxCount;
                }

                file.Save(items);

                Console.WriteLine(string.Format("FVCDown returns : {0:X8}", result));
                return result;
            }
            catch (Exception e)
            {
                System.Console.Write(e);
                return -1;
            }
        }
    }
}
