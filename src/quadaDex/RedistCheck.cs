/*
 * Reports whether Visual C++ runtimes, WebView2 and .NET Framework 4.8 are present, using three
 * kinds of probe. VC2005 through VC2010SP1 ask Windows Installer, via MsiQueryProductState, for
 * the state of fixed product codes per architecture. VC2012 onward look for a runtime DLL under
 * paths resolved by RyFiles.GetRealPath, and VC2017 to VC2022 also compare its file version
 * through WelmeVel. WebView2 and .NET 4.8 test registry keys through RyRegedit. The choice of
 * architecture comes from InstallBit, and no state is shared between calls, so they can be made in
 * any order.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace quadaDex
{
    public static class RedistCheck
    {
        #region 安装状态枚举

        /// <summary>
        /// Mirrors the installer state codes that msi.dll returns. ADVERTISED and REMOVED both
        /// equal 1, which C# allows, so a returned 1 matches either name. Only DEFAULT is tested in
        /// this class.
        /// </summary>
        private enum INSTALLSTATE
        {
            INSTALLSTATE_NOTUSED = -7,// component disabled
            INSTALLSTATE_BADCONFIG = -6,// configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,// installation suspended or in progress
            INSTALLSTATE_SOURCEABSENT = -4, // run from source, source is unavailable
            INSTALLSTATE_MOREDATA = -3,// return buffer overflow
            INSTALLSTATE_INVALIDARG = -2,// invalid function argument
            INSTALLSTATE_UNKNOWN = -1,// unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,// broken
            INSTALLSTATE_ADVERTISED = 1,// advertised feature
            INSTALLSTATE_REMOVED = 1,// component being removed
            INSTALLSTATE_ABSENT = 2,// uninstalled
            INSTALLSTATE_LOCAL = 3,  // installed locally
            INSTALLSTATE_SOURCE = 4, // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5,// installed on demand
        }

        /// <summary>
        /// With C#'s default ANSI marshalling the runtime binds the "A" export, passing the product
        /// code as a narrow string; the native int result maps directly onto the enum values above.
        /// </summary>
        [DllImport("msi.dll", EntryPoint = "MsiQueryProductState")]
        private static extern INSTALLSTATE MsiQueryProductState(string product);

        private static INSTALLSTATE GetProductState(string product)
        {
            return MsiQueryProductState(product);
        }

        #endregion

        #region 判断是否已经安装了指定的VC运行库

        /// <summary>
        /// 判断是否已经安装了指定的VC运行库
        /// </summary>
        private static bool HaveInstallVc(string GUID)
        {
            // Only state 5 counts as installed. LOCAL (3), ADVERTISED (1), ABSENT (2) and UNKNOWN
            // (-1) all give false here.
            if (MsiQueryProductState(GUID) == INSTALLSTATE.INSTALLSTATE_DEFAULT)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Single-code overload. All requires both codes to be installed whatever the OS bitness,
        /// because MSI state does not depend on which system folder exists. An InstallBit value
        /// outside the three names falls through to false.
        /// </summary>
        private static bool HaveInstallVc(InstallBit installBit, string GUID_x86, string GUID_X64)
        {
            if (installBit == InstallBit.All)
            {
                if (HaveInstallVc(GUID_x86) && HaveInstallVc(GUID_X64)) return true;
            }
            else if (installBit == InstallBit.X86)
            {
                if (HaveInstallVc(GUID_x86)) return true;
            }
            else if (installBit == InstallBit.X64)
            {
                if (HaveInstallVc(GUID_X64)) return true;
            }
            return false;
        }
        /// <summary>
        /// Array overload. Within one architecture any listed code is enough, and All then requires
        /// both architectures to pass. For example, with All, an installed x86 code and only the
        /// second x64 code installed: b_x86 is set, the first x64 query misses, the second hits,
        /// and the result is true. An empty list never sets its flag, so that architecture fails.
        /// </summary>
        private static bool HaveInstallVc(InstallBit installBit, string[] GUID_x86, string[] GUID_X64)
        {
            if (installBit == InstallBit.All)
            {
                bool b_x86 = false;
                for (int i = 0; i < GUID_x86.Length; i++)
                {
                    if (HaveInstallVc(GUID_x86[i]))
                    {
                        b_x86 = true;
                        // Stops querying further codes once one is found installed, which saves
                        // MSI calls without changing the result.
                        break;
                    }
                }
                bool b_x64 = false;
                for (int i = 0; i < GUID_X64.Length; i++)
                {
                    if (HaveInstallVc(GUID_X64[i]))
                    {
                        b_x64 = true;
                        break;
                    }
                }
                if (b_x86 && b_x64) return true;
            }
            else if (installBit == InstallBit.X86)
            {
                bool b_x86 = false;
                for (int i = 0; i < GUID_x86.Length; i++)
                {
                    if (HaveInstallVc(GUID_x86[i]))
                    {
                        b_x86 = true;
                        break;
                    }
                }
                if (b_x86) return true;
            }
            else if (installBit == InstallBit.X64)
            {
                bool b_x64 = false;
                for (int i = 0; i < GUID_X64.Length; i++)
                {
                    if (HaveInstallVc(GUID_X64[i]))
                    {
                        b_x64 = true;
                        break;
                    }
                }
                if (b_x64) return true;
            }
            return false;
        }
        /// <summary>
        /// This passes when the DLL exists and WelmeVel.CompareVer of the minimum against the file
        /// version is at least 0. The pair is a major.minor value and a build number;
        /// IsInstall_VC2017 passes 14.16 and 27024. With All on a 64-bit OS, both copies must exist
        /// and both must pass.
        /// </summary>
        private static bool IsInstall_VC(InstallBit installBit, string vcdll, double min_softver, double min_rever)
        {
            // On a 32-bit OS installBit is ignored and only the <sys> copy is examined.
            if (Environment.Is64BitOperatingSystem)
            {
                if (installBit == InstallBit.All)
                {
                    string x64path = RyFiles.GetRealPath("<sys>\\" + vcdll);
                    string x32path = RyFiles.GetRealPath("<sys_x86>\\" + vcdll);
                    // Both copies must exist before any version is read; if either is missing the
                    // method returns false without touching WelmeVel.
                    if (File.Exists(x64path) && File.Exists(x32path))
                    {
                        string x64str = WelmeVel.GetVersionStr(x64path);
                        double x64_ver1, x64_ver2;
                        WelmeVel.GetVerByVerStr(x64str, out x64_ver1, out x64_ver2);
                        string x32str = WelmeVel.GetVersionStr(x32path);
                        double x32_ver1, x32_ver2;
                        WelmeVel.GetVerByVerStr(x32str, out x32_ver1, out x32_ver2);
                        if (WelmeVel.CompareVer(min_softver, min_rever, x64_ver1, x64_ver2) >= 0
                            && WelmeVel.CompareVer(min_softver, min_rever, x32_ver1, x32_ver2) >= 0)
                        {
                            return true;
                        }
                    }
                }
                else if (installBit == InstallBit.X86)
                {
                    // On a 64-bit OS, X86 means the copy under <sys_x86> and X64 the copy under
                    // <sys>.
                    string x32path = RyFiles.GetRealPath("<sys_x86>\\" + vcdll);
                    if (File.Exists(x32path))
                    {
                        string x32str = WelmeVel.GetVersionStr(x32path);
                        double x32_ver1, x32_ver2;
                        WelmeVel.GetVerByVerStr(x32str, out x32_ver1, out x32_ver2);
                        if (WelmeVel.CompareVer(min_softver, min_rever, x32_ver1, x32_ver2) >= 0)
                        {
                            return true;
                        }
                    }
                }
                else if (installBit == InstallBit.X64)
                {
                    string x64path = RyFiles.GetRealPath("<sys>\\" + vcdll);
                    if (File.Exists(x64path))
                    {
                        string x64str = WelmeVel.GetVersionStr(x64path);
                        double x64_ver1, x64_ver2;
                        WelmeVel.GetVerByVerStr(x64str, out x64_ver1, out x64_ver2);
                        if (WelmeVel.CompareVer(min_softver, min_rever, x64_ver1, x64_ver2) >= 0)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                string path = RyFiles.GetRealPath("<sys>\\" + vcdll);
                if (File.Exists(path))
                {
                    string pathstr = WelmeVel.GetVersionStr(path);
                    double ver1, ver2;
                    WelmeVel.GetVerByVerStr(pathstr, out ver1, out ver2);
                    if (WelmeVel.CompareVer(min_softver, min_rever, ver1, ver2) >= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Presence-only check with the same path selection as the versioned overload: any copy of
        /// the DLL passes, whatever its version.
        /// </summary>
        public static bool IsInstall_VC(InstallBit installBit, string vcdll)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                if (installBit == InstallBit.All)
                {
                    // Because && short-circuits, the <sys_x86> path is only resolved and probed
                    // when the <sys> copy exists.
                    if (File.Exists(RyFiles.GetRealPath("<sys>\\" + vcdll))
                        && File.Exists(RyFiles.GetRealPath("<sys_x86>\\" + vcdll)))
                    {
                        return true;
                    }
                }
                else if (installBit == InstallBit.X86)
                {
                    if (File.Exists(RyFiles.GetRealPath("<sys_x86>\\" + vcdll)))
                    {
                        return true;
                    }
                }
                else if (installBit == InstallBit.X64)
                {
                    if (File.Exists(RyFiles.GetRealPath("<sys>\\" + vcdll)))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (File.Exists(RyFiles.GetRealPath("<sys>\\" + vcdll)))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 判断是否已经安装了 VC2005运行库 x32,x64
        /// </summary>
        public static bool IsInstall_VC2005(InstallBit installBit)
        {
            // VC2005 supplies one x86 code and two x64 codes, so it uses the array overload, where
            // either x64 code satisfies the x64 side.
            return HaveInstallVc(installBit, new string[] { "{A49F249F-0C91-497F-86DF-B2585E8E76B7}" },
                new string[] { "{6E8E85E8-CE4B-4FF5-91F7-04999C9FAE6A}", "{ad8a2fa1-06e7-4b0d-927d-6e54b3d31028}" });
        }
        /// <summary>
        /// 判断是否已经安装了 VC2005SP1运行库  x32,x64
        /// </summary>
        public static bool IsInstall_VC2005SP1(InstallBit installBit)
        {
            // Each architecture has exactly one code here, so the single-code overload is used and
            // that exact product must report state 5.
            return HaveInstallVc(installBit, "{7299052B-02A4-4627-81F2-1818DA5D550D}", "{071C9B48-7C32-4621-A0AC-3F809523288F}");
        }
        /// <summary>
        /// 判断是否已经安装了 VC2008运行库  x32,x64
        /// </summary>
        public static bool IsInstall_VC2008(InstallBit installBit)
        {
            return HaveInstallVc(installBit, new string[] { "{FF66E9F6-83E7-3A3E-AF14-8DE9A809A6A4}" },
                new string[] { "{350AA351-21FA-3270-8B7A-835434E766AD}", "{5FCE6D76-F5DC-37AB-B2B8-22AB8CEDB1D4}" });
        }

        /// <summary>
        /// 判断是否已经安装了 VC2008运行库SP1  x32,x64
        /// </summary>
        public static bool IsInstall_VC2008SP1(InstallBit installBit)
        {
            // The list sizes are reversed from VC2005: two x86 codes and one x64 code.
            return HaveInstallVc(installBit, new string[] { "{9A25302D-30C0-39D9-BD6F-21E6EC160475}", "{9BE518E6-ECC6-35A9-88E4-87755C07200F}" },
                new string[] { "{8220EEFE-38CD-377E-8595-13398D740ACE}" });
        }

        /// <summary>
        /// 判断是否已经安装了 VC2010 运行库x32,x64
        /// </summary>
        public static bool IsInstall_VC2010(InstallBit installBit)
        {
            return HaveInstallVc(installBit, "{196BB40D-1578-3D01-B289-BEFC77A11A1E}", "{DA5E371C-6333-3D8A-93A4-6FD5B20BCC6E}");
        }

        /// <summary>
        /// 判断是否已经安装了 VC2010SP1 运行库 x32,x64
        /// </summary>
        public static bool IsInstall_VC2010SP1(InstallBit installBit)
        {
            return HaveInstallVc(installBit, "{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}", "{1D8E6291-B0D5-35EC-8441-6616F567A0F7}");
        }

        /// <summary>
        /// 判断是否已经安装了 VC2012运行库 x32,x64
        /// </summary>
        public static bool IsInstall_VC2012(InstallBit installBit)
        {
            // VC2012 and VC2013 are detected by the presence of their MFC DLL rather than by
            // installer product codes.
            return IsInstall_VC(installBit, "mfc110.dll");
        }
        /// <summary>
        /// 判断是否已经安装了 VC2013运行库 x32,x64
        /// </summary>
        public static bool IsInstall_VC2013(InstallBit installBit)
        {
            return IsInstall_VC(installBit, "mfc120.dll");
        }
        /// <summary>
        /// 判断是否已经安装了 VC2015 x86、x64 运行库  
        /// </summary>
        public static bool IsInstall_VC2015(InstallBit installBit)
        {
            // vcruntime140.dll is the file probed for VC2015 through VC2022. This check tests
            // presence only, so a copy of any version passes.
            return IsInstall_VC(installBit, "vcruntime140.dll");
        }
        /// <summary>
        /// 判断是否已经安装 VC2017 x86、x64 运行库
        /// </summary>
        public static bool IsInstall_VC2017(InstallBit installBit)
        {
            // VC2017, VC2019 and VC2022 differ only in the minimum pair passed, with the same DLL
            // and the same path rules.
            return IsInstall_VC(installBit, "vcruntime140.dll", 14.16, 27024);
        }
        /// <summary>
        /// 判断是否已经安装 VC2019 x86、x64  运行库
        /// </summary>
        /// <param name="installBit"></param>
        public static bool IsInstall_VC2019(InstallBit installBit)
        {
            return IsInstall_VC(installBit, "vcruntime140.dll", 14.22, 27821);
        }
        /// <summary>
        /// 判断是否已经安装 VC2022 x86、x64 运行库
        /// </summary>
        /// <param name="installBit"></param>
        public static bool IsInstall_VC2022(InstallBit installBit)
        {
            // The literal 14.30 is the same double as 14.3; the trailing zero has no effect on the
            // comparison.
            return IsInstall_VC(installBit, "vcruntime140.dll", 14.30, 30708);
        }
        /// <summary>
        /// 判断是否已经安装 WebView2 运行环境
        /// 说明：WebView2基于Microsoft Edge(Chromium)的控件。用于在应用程序中嵌入web内容。
        /// </summary>
        public static bool IsInstall_WebView2()
        {
            // Either the machine-wide key or the per-user key is enough. Both lookups run before
            // the OR, since each is evaluated into its own variable.
            if (Environment.Is64BitOperatingSystem)
            {
                //检测系统是否已经安装了 WebView2
                bool machineWide = RyRegedit.ExistKey(RegistryHive.LocalMachine, RegistryView.Registry64, @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}");
                bool perUser = RyRegedit.ExistKey(RegistryHive.CurrentUser, RegistryView.Registry64, @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}");
                return (machineWide || perUser);
            }
            else
            {
                //检测系统是否已经安装了 WebView2
                bool machineWide = RyRegedit.ExistKey(RegistryHive.LocalMachine, RegistryView.Registry32, @"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}");
                bool perUser = RyRegedit.ExistKey(RegistryHive.CurrentUser, RegistryView.Registry32, @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}");
                return (machineWide || perUser);
            }
        }
        /// <summary>
        /// 判断是否已经安装 .NET48
        /// </summary>
        public static bool IsInstall_NET48()
        {
            // .NET 4.8 is reported installed when its SKUs subkey exists under v4.0.30319. On a
            // 64-bit OS the 64-bit view is forced; otherwise the default view is used.
            if (Environment.Is64BitOperatingSystem)
            {
                //检测系统是否已经安装了 .NET48
                return RyRegedit.ExistKey(RegistryHive.LocalMachine, RegistryView.Registry64, @"SOFTWARE\Microsoft\.NETFramework\v4.0.30319\SKUs\.NETFramework,Version=v4.8");
            }
            else
            {
                //检测系统是否已经安装了 .NET48
                return RyRegedit.ExistKey(RegistryHive.LocalMachine, RegistryView.Default, @"SOFTWARE\Microsoft\.NETFramework\v4.0.30319\SKUs\.NETFramework,Version=v4.8");
            }
        }
        #endregion

        /// <summary>
        /// Selects which architecture to test. HaveInstallVc honours it on any OS, while
        /// IsInstall_VC only looks at it on a 64-bit OS. All = 0 is the default value of the enum.
        /// </summary>
        public enum InstallBit
        {
            /// <summary>
            /// x86,x64 都适用
            /// </summary>
            All = 0,
            /// <summary>
            /// x86
            /// </summary>
            X86 = 1,
            /// <summary>
            /// x64
            /// </summary>
            X64 = 2
        }
    }
}
