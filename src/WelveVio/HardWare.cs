/*
 * Reads hardware details through WMI queries and turns them into short display strings, most of
 * which join several devices with "/". GetWMI and GetWMIByName dump every non-null property of
 * each returned object. The static readers cover memory modules, video controllers, disk drives,
 * the baseboard and processors, and format only selected properties. Memory, disk and baseboard
 * maker names pass through GetManufacturer, which prefers an ini file under the startup folder and
 * otherwise uses a built-in table. GetMainHardware calls these readers one after another and
 * assembles either labelled text lines or XML through clsStorage, and no state is kept between
 * calls.
 */
using quadaDex;
using System;
using System.Collections.Generic;
using System.Management;

namespace WelveVio
{
    public class HardWare
    {
        /// <summary>
        /// Runs any WQL query and writes each non-null property as a line "Name=&gt;Value", so
        /// properties whose value is null leave no trace in the output.
        /// </summary>
        public string GetWMI(string sql)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(sql);
            var obj = searcher.Get().GetEnumerator();
            var result = "";
            while (obj.MoveNext())
            {
                //遍历
                foreach (PropertyData property in obj.Current.Properties)
                {
                    if (property.Value != null)
                    {
                        // Only string arrays are expanded, one line per element with its index
                        // after 数组; any other array type goes through ToString as a single value.
                        if (property.Value is String[])
                        {
                            String[] propertyValue = (String[])property.Value;
                            for (int i = 0; i < propertyValue.Length; i++)
                            {
                                result += "\r\n" + property.Name + "=>" + "数组" + i.ToString() + "=>" + propertyValue[i];
                            }
                        }
                        else
                        {
                            result += "\r\n" + property.Name + "=>" + property.Value.ToString();
                        }
                    }
                }
                // Each object ends with an extra newline, leaving a blank line between objects;
                // the final Trim drops the leading newline of the first line and the trailing ones
                // of the last object.
                result += "\r\n";
            }
            return result.Trim();
        }
        public string GetWMIByName(string name)
        {
            // The name is appended straight into the query text, so it must be a valid WMI class
            // name such as Win32_BIOS.
            return GetWMI("select * from " + name);
        }

        /// <summary>
        /// Builds one description per distinct module and counts duplicates; two 8 GB DDR4 2400 MHz
        /// modules from the same maker give one key with count 2, read out as "16GB(8GB
        /// &lt;maker&gt; DDR4 2400MHz*2)".
        /// </summary>
        public static string GetMemoryInfo()
        {
            string result = "";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory");
            var obj = searcher.Get().GetEnumerator();
            Int64 totalCapacity = 0;
            int totalCount = 0;
            Dictionary<string, int> dicData = new Dictionary<string, int>();
            while (obj.MoveNext())
            {
                totalCount++;
                PropertyDataCollection properties = obj.Current.Properties;
                // Capacity in bytes is cut to whole gigabytes by integer division, so 8589934592
                // gives 8 and a module under 1 GB gives 0; the total sums these truncated values.
                var Capacity = properties["Capacity"].Value.ToInt64() / 1024 / 1024 / 1024;
                totalCapacity += Capacity;
                var Manufacturer = ObjToStr(properties["Manufacturer"].Value);
                int Speed = properties["Speed"].Value.ToInt();
                // The type is guessed first from substrings of PartNumber, then from Speed; the
                // first matching test wins, so the full DDR3 and DDR4 tokens are tried before the
                // shorter D4 and D3.
                var MemoryType = ObjToStr(properties["PartNumber"].Value);
                if (MemoryType.IndexOfEx("DDR3") >= 0)
                {
                    MemoryType = "DDR3";
                }
                else if (MemoryType.IndexOfEx("DDR4") >= 0)
                {
                    MemoryType = "DDR4";
                }
                else if (MemoryType.IndexOfEx("D4") >= 0)
                {
                    MemoryType = "DDR4";
                }
                else if (MemoryType.IndexOfEx("D3") >= 0)
                {
                    MemoryType = "DDR3";
                }
                else
                {
                    // Speed in MHz picks the generation only when PartNumber had no marker: 1600
                    // gives DDR3, 2400 gives DDR4, and an unlisted speed such as 1866 falls to the
                    // unknown label.
                    switch (Speed)
                    {
                        case 266:
                        case 333:
                        case 400:
                        {
                            MemoryType = "DDR";
                            break;
                        }
                        case 533:
                        case 667:
                        case 800:
                        {
                            MemoryType = "DDR2";
                            break;
                        }
                        case 1066:
                        case 1333:
                        case 1600:
                        {
                            MemoryType = "DDR3";
                            break;
                        }
                        default:
                        {
                            if (Speed == 2400 || Speed == 2133 || Speed == 2666 || Speed == 3200)
                            {
                                MemoryType = "DDR4";
                            }
                            else
                            {
                                MemoryType = "未知";
                            }
                        }
                        break;
                    }
                }
                // Two exact maker strings are translated here before the general lookup; any other
                // value, including the empty string ObjToStr returns for null, goes through
                // GetManufacturer.
                if(Manufacturer== "Kingston")
                {
                    Manufacturer = "金士顿";
                }
                else if (Manufacturer == "A-DATA Technology")
                {
                    Manufacturer = "威刚";
                }
                else
                {
                    Manufacturer = GetManufacturer(Manufacturer);
                }
                // The card text is the grouping key, so modules count as identical only when
                // capacity, translated maker, type and speed all match as strings.
                string Card = Capacity.ToString() + "GB " + Manufacturer + " " + MemoryType + " " + Speed.ToString() + "MHz";
                if(dicData.ContainsKey(Card))
                {
                    dicData[Card]++;
                }
                else
                {
                    dicData[Card] = 1;
                }
            }
            foreach(var kvp in dicData)
            {
                if (result.Length > 0)
                {
                    result += "/";
                }
                // A key seen twice or more gets a "*count" suffix; a single module is written
                // bare.
                if (kvp.Value >= 2)
                {
                    result += kvp.Key + "*" + kvp.Value.ToString();
                }
                else
                {
                    result += kvp.Key;
                }
            }
            // The total prefix is added only when at least two modules were found, so one module
            // reads as its card text alone and no modules give an empty string.
            if (totalCount >= 2)
            {
                result = totalCapacity.ToString() + "GB(" + result + ")";
            }
            return result;
        }
        public static string GetVideoInfo()
        {
            string result = "";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
            var obj = searcher.Get().GetEnumerator();
            while (obj.MoveNext())
            {
                PropertyDataCollection properties = obj.Current.Properties;
                // ObjToStr turns a missing Availability into an empty string, so such controllers
                // are skipped along with any whose value is not 3.
                if (ObjToStr(properties["Availability"].Value) == "3")
                {//工作中
                    var Caption = ObjToStr(properties["Caption"].Value);
                    var RamText = "";
                    // AdapterRAM bytes are cut to whole megabytes: 2147483648 gives 2048, which
                    // reaches 1024 and is shown as 2 formatted with the 0.00 pattern plus GB,
                    // while 512 stays as 512MB.
                    var AdapterRAM = ObjToStr(properties["AdapterRAM"].Value).ToInt64() / 1024 / 1024;//MB
                    if (AdapterRAM >= 1024)
                    {
                        RamText = (AdapterRAM / 1024M).ToNString("0.00") + "GB";
                    }
                    else
                    {
                        RamText = AdapterRAM.ToString() + "MB";
                    }
                    if (result.Length > 0)
                    {
                        result += "/";
                    }
                    result += Caption + "(" + RamText + ")";
                }
            }
            return result;
        }
        public static string GetDiskInfo()
        {
            // Joins the drive entries from GetDiskListInfo with "/" in the order they were
            // returned; no drives give an empty string.
            List<string> lstDisk = GetDiskListInfo();
            var result = "";
            for (int i = 0; i < lstDisk.Count; i++)
            {
                if (result.Length > 0)
                {
                    result += "/";
                }
                result += lstDisk[i];
            }
            return result;
        }
        public static List<string> GetDiskListInfo()
        {
            List<string> result = new List<string>();            
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_DiskDrive");
            var obj = searcher.Get().GetEnumerator();
            while (obj.MoveNext())
            {
                PropertyDataCollection properties = obj.Current.Properties;
                var disksize = ObjToStr(properties["Size"].Value).ToInt64();

                Int64 actualSize = disksize / 1024 / 1024 / 1024;//接GB
                Int64 labelSize = disksize / 1000 / 1000 / 1000;//(MB*1000)/1000
                string sizeText = "";
               
                // Labelled size uses decimal units and integer division: 1000204886016 bytes gives
                // labelSize 1000 and "1TB", while actualSize is 931 and the actual part reads
                // "[实际931GB]".
                if (labelSize >= 1000)
                {
                    // Integer division keeps only whole terabytes, so a labelled size of 1500 GB
                    // reads 1TB.
                    sizeText = (labelSize / 1000).ToString() + "TB";
                }
                else
                {
                    sizeText = labelSize.ToString() + "GB";
                }
                // The actual size switches to terabytes at 1024 binary gigabytes: 4000787030016
                // bytes gives actualSize 3726, shown as 3726 / 1024.0 with the 0.00 pattern, while
                // labelSize 4000 reads 4TB.
                if (actualSize >= 1024)
                {
                    sizeText = sizeText + "[实际" + (actualSize / 1024.0).ToNString("0.00") + "TB]";
                }
                else
                {
                    sizeText = sizeText + "[实际" + actualSize.ToString() + "GB]";
                }
                string caption = ObjToStr(properties["Caption"].Value);//设备名
                string mediaType = ObjToStr(properties["MediaType"].Value);
                // Drives whose MediaType equals one of these two strings are left out of the list,
                // and the size text built above is dropped for them.
                if(mediaType== "External hard disk media" || mediaType== "Removable Media")
                {
                    continue;
                }
                // The first three prefixes are matched case-insensitively and prepend a fixed
                // brand label while keeping the whole caption.
                if (caption.StartsWith("TOSHIBA", StringComparison.OrdinalIgnoreCase))//东芝
                {
                    result.Add(sizeText + " 东芝 " + caption);
                }
                else if (caption.StartsWith("ST", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(sizeText + " 希捷 " + caption);
                }
                else if (caption.StartsWith("WD", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(sizeText + " 西数 " + caption);
                }
                else
                {
                    // Any other caption is split at its first space, so "ABC Model 1" becomes
                    // GetManufacturer("ABC") followed by "Model 1"; a result of zero or below
                    // keeps the caption whole, which also covers a caption starting with a space.
                    int i = caption.IndexOfEx(" ");
                    if (i <= 0)
                    {
                        result.Add(sizeText + " " + caption);
                    }
                    else
                    {
                        result.Add(sizeText + " " + GetManufacturer(caption.Substring(0, i)) + " " + caption.Substring(i + 1));
                    }
                }
            }
            return result;
        }
        public static string GetDiskMultiInfo()
        {
            List<string> lstDisk = GetDiskListInfo();
            string result = "";
            for (int i = 0; i < lstDisk.Count; i++)
            {
                if (result.Length > 0)
                {
                    result += "\r\n";
                }
                // The first drive is labelled as the main disk and later ones are numbered from 2,
                // so the third entry starts with 硬盘3:; entries are separated by CRLF rather than
                // "/".
                result += (i == 0 ? "主硬盘:" : "硬盘" + (i + 1).ToString() + ":");
                result += lstDisk[i];
            }
            return result;
        }
        public static string GetBaseBoardInfo()
        {
            string result = "";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from WIN32_BaseBoard");
            var obj = searcher.Get().GetEnumerator();
            while (obj.MoveNext())
            {
                PropertyDataCollection properties = obj.Current.Properties;
                var Manufacturer = ObjToStr(properties["Manufacturer"].Value);
                var Product = ObjToStr(properties["Product"].Value);
                if (result.Length > 0)
                {
                    result += "/";
                }
                // Each board is written as the translated maker in brackets followed by Product,
                // and several boards are joined by "/".
                result += "[" + GetManufacturer(Manufacturer) + "]" + Product;
            }
            return result;
        }
        private static string GetManufacturer(string Manufacturer)
        {
            // When Manufacturer.ini exists in UserDb under the startup folder, its lookup result
            // is returned and the table below is never reached; the raw maker string is passed
            // both as the section and as the last argument, with key "name".
            var fileManu = System.Windows.Forms.Application.StartupPath + "\\UserDb\\Manufacturer.ini";
            if (System.IO.File.Exists(fileManu))
            {
                IniFile ini = new IniFile(fileManu);
                return ini.ReadValue(Manufacturer, "name", Manufacturer);
            }
            // Matches are exact, case-sensitive string comparisons; any name not listed, including
            // an empty string, is returned unchanged.
            switch (Manufacturer)
            {
                case "SOYO":
                    {
                        return "梅捷";
                    }
                case "BIOSTAR":
                case "BIOSTAR Group":
                    {
                        return "映泰";
                    }
                case "Gigabyte Technology Co., Ltd.":
                    {
                        return "技嘉";
                    }
                case "ASUSTeK COMPUTER INC.":
                    {
                        return "华硕";
                    }
                case "Micro-Star International Co., Ltd.":
                    {
                        return "微星";
                    }
                case "SUPoX COMPUTER CO.,LTD":
                    {
                        return "磐正";
                    }
                case "Samsung":
                    {
                        return "三星";
                    }
                case "ADATA":
                    {
                        return "威刚";
                    }
                case "SanDisk":
                    {
                        return "闪迪";
                    }
                case "Macmemory":
                    {
                        return "王储";
                    }
                case "KINGSTON":
                    {
                        return "金士顿";
                    }
                case "G Skill":
                    {
                        return "芝奇";
                    }
                case "GALAX":
                    {
                        return "影驰";
                    }
                case "Corsair":
                    {
                        return "海盗船";
                    }
                case "INTEL":
                    {
                        return "英特尔";
                    }
                default:
                    {
                        return Manufacturer;
                    }
            }
        }
        //CPU型号
        public static string GetCPU()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher();//实例化ManagementObjectSearcher
            //SelectQuery是ManagementObjectSearcher检索随机属性的一个函数，需要加以下引用System.Management;
            searcher.Query = new SelectQuery("Win32_Processor ", "", new string[] { "Name" });
            var obj = searcher.Get().GetEnumerator();
            string strName = "";
            Dictionary<string, int> dicData = new Dictionary<string, int>();
            while (obj.MoveNext())
            {
                ManagementBaseObject queryObj = obj.Current;
                // Processors without a Name are ignored, and identical names are counted, so two
                // sockets with the same model give "(model)*2", with parentheses unlike the memory
                // format.
                if (queryObj.Properties["Name"].Value != null)
                {
                    try
                    {
                        strName = queryObj.Properties["Name"].Value.ToString();
                        if (dicData.ContainsKey(strName))
                        {
                            dicData[strName]++;
                        }
                        else
                        {
                            dicData[strName] = 1;
                        }
                    }
                    catch
                    {
                        // Any exception while reading a name returns an empty string at once,
                        // discarding the names already counted.
                        return "";
                    }
                }
            }
            // strName still holds the last name read, so it is cleared before the output pass
            // builds the joined text.
            strName = "";
            foreach (var kvp in dicData)
            {
                if (strName.Length > 0)
                {
                    strName += "/";
                }
                if (kvp.Value >= 2)
                {
                    strName += "(" + kvp.Key + ")*" + kvp.Value.ToString();
                }
                else
                {
                    strName += kvp.Key;
                }
            }
            return strName;
        }
        public static string GetMainHardware()
        {
            // The parameterless overload returns the plain text form.
            return GetMainHardware(false);
        }
        public static string GetMainHardware(bool getbyXML)
        {
            if (getbyXML)
            {
                clsStorage mStor = new clsStorage();
                // Each entry is added by calling AddNode2 with the label as name and then
                // SetAttrValue with the component text, always in that order.
                void addValue(string name, string value)
                {
                    mStor.AddNode2("name", name);
                    mStor.SetAttrValue("value", value);
                }

                // Components are read in a fixed order, board, processor, video, memory, then
                // disks, and each reader runs its own query, so one call makes five WMI queries.
                addValue("主板", HardWare.GetBaseBoardInfo());
                addValue("处理器", HardWare.GetCPU());
                addValue("显卡", HardWare.GetVideoInfo());
                addValue("内存", HardWare.GetMemoryInfo());
                List<string> lstDisk = HardWare.GetDiskListInfo();
                for (int i = 0; i < lstDisk.Count; i++)
                {
                    // The first disk gets the main-disk label and every later disk shares one
                    // label, so disks are told apart only by their order.
                    addValue(i == 0 ? "主硬盘 " : "硬盘", lstDisk[i]);
                }
                return mStor.GetXMLText();
            }
            else
            {
                // The text form puts each component on its own CRLF-separated line after its
                // label, with disks following one per line.
                string result = "主板 ";
                result += HardWare.GetBaseBoardInfo();
                result += "\r\n处理器 " + HardWare.GetCPU();
                result += "\r\n显卡 " + HardWare.GetVideoInfo();
                result += "\r\n内存 " + GetMemoryInfo();
                List<string> lstDisk = HardWare.GetDiskListInfo();
                for (int i = 0; i < lstDisk.Count; i++)
                {
                    result += "\r\n" + (i == 0 ? "主硬盘 " : "硬盘 ") + lstDisk[i];
                }
                return result;
            }
        }
        /// <summary>
        /// Converts a property value to text, giving an empty string for null so callers can
        /// compare and concatenate without their own null checks.
        /// </summary>
        private static string ObjToStr(Object obj)
        {
            if (obj == null)
            {
                return "";
            }
            return obj.ToString();
        }
    }
}
