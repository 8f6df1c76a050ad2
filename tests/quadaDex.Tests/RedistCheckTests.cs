/*
 * Checks how RedistCheck detects Visual C++ runtimes, WebView2 and .NET 4.8 under Mono. The newer
 * VC runtimes are judged by the product version of vcruntime140.dll against a minimum for each
 * release. VC 2012 and 2013 only need their MFC DLL to be present. WebView2 and .NET 4.8 are found
 * through registry keys. The older runtimes are looked up by product code, here in a list of codes
 * and states named by MSI_PRODUCTS. Helpers create each DLL or key only for one check and remove
 * it afterwards, and Dispose clears MSI_PRODUCTS.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Win32;
using Xunit;
using static quadaDex.RedistCheck;

namespace quadaDex.Tests
{
    /// <summary>
    /// Mono's system folders are "", so under MONO_IOMAP=all the runtime DLLs are looked for at /.
    /// </summary>
    public class RedistCheckTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public RedistCheckTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            Environment.SetEnvironmentVariable("MSI_PRODUCTS", null);
        }

        /// <summary>
        /// Writes a PE file whose version resource carries the given product version.
        /// </summary>
        internal static void MakeVersionedDll(string folder, string fileName, string version)
        {
            // A new GUID-based name keeps every dynamic assembly in the AppDomain distinct.
            AssemblyName name = new AssemblyName("v" + Guid.NewGuid().ToString("N"));
            // Save access writes into folder. The module takes the DLL's file name, so Save
            // produces that file, and its version resource holds the given product version.
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(name.Name, fileName);
            builder.DefineVersionInfoResource("runtime", version, "", "", "");
            builder.Save(fileName);
        }

        private bool WithDll(string fileName, string version, Func<bool> check)
        {
            // Refuses to start if the file already exists at the root, because the finally block
            // deletes it.
            Assert.False(File.Exists("/" + fileName), "/" + fileName + " exists already");
            MakeVersionedDll(dir, fileName, version);
            // The DLL is built in the temp folder and then copied to the root, where the checks
            // look for it.
            File.Copy(Path.Combine(dir, fileName), "/" + fileName);
            try
            {
                return check();
            }
            finally
            {
                File.Delete("/" + fileName);
            }
        }

        [Fact]
        public void VcRuntimeVersionsAreComparedWithEachMinimum()
        {
            Assert.False(IsInstall_VC2015(InstallBit.All));
            // 14.32 meets every minimum from 2015 to 2022, whichever InstallBit is asked for.
            Assert.True(WithDll("vcruntime140.dll", "14.32.31332.0", () =>
                IsInstall_VC2015(InstallBit.All) && IsInstall_VC2017(InstallBit.X64) && IsInstall_VC2019(InstallBit.X86) && IsInstall_VC2022(InstallBit.All)));
            // 14.29 meets 2019 but not 2022, while 14.30 does meet 2022, so the 2022 minimum lies
            // between them.
            Assert.True(WithDll("vcruntime140.dll", "14.29.30133.0", () => IsInstall_VC2019(InstallBit.All) && !IsInstall_VC2022(InstallBit.All)));
            Assert.True(WithDll("vcruntime140.dll", "14.30.30708.0", () => IsInstall_VC2022(InstallBit.X64)));
            // 14.16 meets 2015 but not 2017.
            Assert.True(WithDll("vcruntime140.dll", "14.16.27023.0", () => IsInstall_VC2015(InstallBit.X64) && !IsInstall_VC2017(InstallBit.X64)));
        }

        [Fact]
        public void MfcDllsArePresenceOnly()
        {
            Assert.False(IsInstall_VC2012(InstallBit.X86));
            // Any version satisfies the MFC checks, which only test that the file exists.
            // IsInstall_VC takes the DLL name directly.
            Assert.True(WithDll("mfc110.dll", "1.0.0.0", () => IsInstall_VC2012(InstallBit.All) && IsInstall_VC(InstallBit.X64, "mfc110.dll")));
            // mfc120 satisfies 2013 only; 2012 still needs mfc110.
            Assert.True(WithDll("mfc120.dll", "1.0.0.0", () => IsInstall_VC2013(InstallBit.X86) && !IsInstall_VC2012(InstallBit.X86)));
        }

        private static bool WithKey(RegistryHive hive, string path, Func<bool> check)
        {
            // Keys are opened in the 64-bit registry view and exist only while check runs.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            {
                baseKey.CreateSubKey(path).Close();
                try
                {
                    return check();
                }
                finally
                {
                    // Runs in finally, so the key is deleted even when the check throws.
                    baseKey.DeleteSubKey(path);
                }
            }
        }

        [Fact]
        public void WebView2AndNet48AreFoundByRegistryKey()
        {
            const string client = @"Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
            const string net48 = @"SOFTWARE\Microsoft\.NETFramework\v4.0.30319\SKUs\.NETFramework,Version=v4.8";
            Assert.False(IsInstall_WebView2());
            // WebView2 is found under the WOW6432Node client key in HKLM or the Software client
            // key in HKCU. Once the key is gone, it is no longer found.
            Assert.True(WithKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\" + client, IsInstall_WebView2));
            Assert.True(WithKey(RegistryHive.CurrentUser, @"Software\" + client, IsInstall_WebView2));
            Assert.False(IsInstall_WebView2());

            Assert.False(IsInstall_NET48());
            Assert.True(WithKey(RegistryHive.LocalMachine, net48, IsInstall_NET48));
            Assert.False(IsInstall_NET48());
        }

        [Fact]
        public void OlderRuntimesAreAskedOfTheInstallerByProductCode()
        {
            string list = Path.Combine(dir, "msi.txt");
            // Each line holds a product code and an install state; one line carries state 3
            // instead of 5.
            File.WriteAllText(list, "{A49F249F-0C91-497F-86DF-B2585E8E76B7} 5\n{AD8A2FA1-06E7-4B0D-927D-6E54B3D31028} 5\n"
                + "{9BE518E6-ECC6-35A9-88E4-87755C07200F} 5\n{8220EEFE-38CD-377E-8595-13398D740ACE} 3\n"
                + "{7299052B-02A4-4627-81F2-1818DA5D550D} 5\n");
            // Before the variable is set there is no product list, so the check is false.
            Assert.False(IsInstall_VC2005(InstallBit.All));
            Environment.SetEnvironmentVariable("MSI_PRODUCTS", list);

            // Either of two codes on a side will do, and codes match without case.
            Assert.True(IsInstall_VC2005(InstallBit.All));
            Assert.True(IsInstall_VC2008SP1(InstallBit.X86));
            // A listed code whose state is not 5 is not installed.
            Assert.False(IsInstall_VC2008SP1(InstallBit.X64));
            // InstallBit.All needs both sides installed, so one side that is not installed makes
            // it false.
            Assert.False(IsInstall_VC2008SP1(InstallBit.All));
            Assert.True(IsInstall_VC2005SP1(InstallBit.X86));
            Assert.False(IsInstall_VC2005SP1(InstallBit.X64));
            Assert.False(IsInstall_VC2005SP1(InstallBit.All));
            // Products whose codes are not in the list are not installed.
            Assert.False(IsInstall_VC2008(InstallBit.X86));
            Assert.False(IsInstall_VC2010(InstallBit.X64));
            Assert.False(IsInstall_VC2010SP1(InstallBit.All));
        }
    }
}
