using System;
using System.IO;
using System.Windows.Forms;
using WelveVio;
using Xunit;

namespace quadaDex.Tests
{
    /// <summary>
    /// HardWare reads WMI through the System.Management stand-in, whose instances come from the XML
    /// file named by WMI_DATA.
    /// </summary>
    public class HardWareTests : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public HardWareTests()
        {
            File.WriteAllText(data, @"<wmi>
  <Win32_PhysicalMemory Capacity='8589934592' Manufacturer='Kingston' Speed='2400' PartNumber='KHX2400C15/8G'/>
  <Win32_PhysicalMemory Capacity='8589934592' Manufacturer='Kingston' Speed='2400' PartNumber='KHX2400C15/8G'/>
  <Win32_PhysicalMemory Capacity='4294967296' Manufacturer='A-DATA Technology' Speed='2400' PartNumber='AD3U1600'/>
  <Win32_PhysicalMemory Capacity='4294967296' Manufacturer='Samsung' Speed='1333' PartNumber='M378'/>
  <Win32_VideoController Availability='3' Caption='GeForce GTX 1060' AdapterRAM='1610612736'/>
  <Win32_VideoController Availability='8' Caption='Idle Adapter' AdapterRAM='1073741824'/>
  <Win32_VideoController Availability='3' Caption='Basic Display' AdapterRAM='536870912'/>
  <Win32_DiskDrive Size='1000204886016' Caption='WDC WD10EZEX-08WN4A0' MediaType='Fixed hard disk media'/>
  <Win32_DiskDrive Size='64023257088' Caption='Kingston DataTraveler' MediaType='Removable Media'/>
  <Win32_DiskDrive Size='2000398934016' Caption='ST2000DM008-2FR102' MediaType='Fixed hard disk media'/>
  <Win32_DiskDrive Size='500107862016' Caption='Samsung SSD 860 EVO' MediaType='Fixed hard disk media'/>
  <Win32_DiskDrive Size='1000204886016' Caption='USB Drive' MediaType='External hard disk media'/>
  <Win32_BaseBoard Manufacturer='ASUSTeK COMPUTER INC.' Product='PRIME B450M-A'/>
  <Win32_Processor Name='AMD Ryzen 5 3600' Caption='x64'/>
  <Win32_Processor Name='AMD Ryzen 5 3600' Caption='x64'/>
</wmi>");
            Environment.SetEnvironmentVariable("WMI_DATA", data);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_DATA", null);
            File.Delete(data);
        }

        private const string Disk1 = "1TB[实际931GB] 西数 WDC WD10EZEX-08WN4A0";
        private const string Disk2 = "2TB[实际1.82TB] 希捷 ST2000DM008-2FR102";
        private const string Disk3 = "500GB[实际465GB] 三星 SSD 860 EVO";

        [Fact]
        public void SummarisesTheMainHardware()
        {
            Assert.Equal("主板 [华硕]PRIME B450M-A\r\n处理器 (AMD Ryzen 5 3600)*2\r\n显卡 GeForce GTX 1060(1.50GB)/Basic Display(512MB)"
                + "\r\n内存 " + HardWare.GetMemoryInfo() + "\r\n主硬盘 " + Disk1 + "\r\n硬盘 " + Disk2 + "\r\n硬盘 " + Disk3,
                HardWare.GetMainHardware());

            clsStorage xml = new clsStorage(HardWare.GetMainHardware(true));
            xml.SelectNode("name", "处理器");
            Assert.Equal("(AMD Ryzen 5 3600)*2", xml.GetAttrValue("value"));
            xml.SelectNode("name", "主硬盘 ");
            Assert.Equal(Disk1, xml.GetAttrValue("value"));
            Assert.Equal(2, xml.GetSelectNodeCount("name", "硬盘"));
        }

        [Fact]
        public void GroupsMemoryModulesAndNamesTheirType()
        {
            // The part number decides the type before the speed does.
            Assert.Equal("24GB(8GB 金士顿 DDR4 2400MHz*2/4GB 威刚 DDR3 2400MHz/4GB 三星 DDR3 1333MHz)", HardWare.GetMemoryInfo());

            File.WriteAllText(data, "<wmi><Win32_PhysicalMemory Capacity='2147483648' Manufacturer='Nameless' Speed='999' PartNumber=''/></wmi>");
            Assert.Equal("2GB Nameless 未知 999MHz", HardWare.GetMemoryInfo());
            File.WriteAllText(data, "<wmi/>");
            Assert.Equal("", HardWare.GetMemoryInfo());
            Assert.Equal("", HardWare.GetCPU());
        }

        [Fact]
        public void ListsFixedDisksOnly()
        {
            Assert.Equal(new[] { Disk1, Disk2, Disk3 }, HardWare.GetDiskListInfo());
            Assert.Equal(Disk1 + "/" + Disk2 + "/" + Disk3, HardWare.GetDiskInfo());
            Assert.Equal("主硬盘:" + Disk1 + "\r\n硬盘2:" + Disk2 + "\r\n硬盘3:" + Disk3, HardWare.GetDiskMultiInfo());
        }

        [Fact]
        public void DumpsAClassByName()
        {
            Assert.Equal("Manufacturer=>ASUSTeK COMPUTER INC.\r\nProduct=>PRIME B450M-A", new HardWare().GetWMIByName("Win32_BaseBoard"));
            Assert.Equal("Name=>AMD Ryzen 5 3600\r\nCaption=>x64\r\n\r\nName=>AMD Ryzen 5 3600\r\nCaption=>x64", new HardWare().GetWMI("select * from win32_processor"));
        }

        [Fact]
        public void ManufacturerIniReplacesTheBuiltInNames()
        {
            string folder = Path.Combine(Application.StartupPath, "UserDb");
            Assert.False(Directory.Exists(folder), folder + " exists already");
            Directory.CreateDirectory(folder);
            try
            {
                new IniFile(Path.Combine(folder, "Manufacturer.ini")).WriteIni("ASUSTeK COMPUTER INC.", "name", "华硕电脑");
                Assert.Equal("[华硕电脑]PRIME B450M-A", HardWare.GetBaseBoardInfo());
                // Names the file lacks stay as they are, even those the built-in table knows.
                Assert.Equal(Disk3.Replace("三星", "Samsung"), HardWare.GetDiskListInfo()[2]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
