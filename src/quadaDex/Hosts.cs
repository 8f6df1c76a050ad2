/*
 * Reads, merges and rewrites the system hosts file, whose path is resolved through
 * RyFiles.GetRealPath. GetHosts parses text into HostInfo entries: comment lines, IP–domain pairs,
 * and "!"-prefixed delete markers. AddHosts parses the file and the requested lines with that same
 * parser and merges them, while DelHosts removes matches. Both serialize the list as IP, a tab and
 * the domain, join lines with CRLF and write UTF-8, so blank lines and the original spacing are
 * not kept. Both return -1 on a write failure, 0 when nothing changed and 1 when the list changed.
 */
using System;
using System.Collections.Generic;

namespace quadaDex
{
    public static class Hosts
    {
        public static List<HostInfo> GetHosts(string content)
        {
            List<HostInfo> hosts = new List<HostInfo>();
            // CRs are dropped and tabs become spaces, so the single space split below works on
            // either separator.
            string[] lines = content.Replace("\r", "").Replace("\t", " ").Split('\n');
            foreach (string _line in lines)
            {
                string line = _line.Trim();
                // Lines the check places a # at position 0 are kept whole as comment entries so
                // that a rewrite preserves them.
                if (line.IndexOfEx("#") == 0)
                {
                    hosts.Add(new HostInfo { Comment = line });
                    continue;
                }
                int pos = line.IndexOfEx(" ");
                // A line with no space after its first character has no IP part; only a
                // "!"-prefixed one survives, as a delete marker for that domain, and blank lines
                // are dropped here.
                if (pos <= 0)
                {
                    if (line.StartsWith("!", StringComparison.OrdinalIgnoreCase))
                    {
                        hosts.Add(new HostInfo { IP = "", Domain = line.Substring(1), IsDel = true });
                    }
                    continue;
                }
                string ip = line.Substring(0, pos);
                bool IsDel = false;
                if (ip.StartsWith("!", StringComparison.OrdinalIgnoreCase))
                {
                    IsDel = true;
                    ip = ip.Substring(1);
                }
                // Everything after the first space becomes the domain, so several names on one
                // line stay together as a single Domain string.
                string domain = line.Substring(pos + 1).Trim();
                hosts.Add(new HostInfo { IP = ip, Domain = domain, IsDel = IsDel });
            }

            return hosts;
        }

        public static List<HostInfo> GetHosts()
        {
            string hosts_file = RyFiles.GetRealPath("<sys>\\drivers\\etc\\hosts");
            return GetHosts(RyFiles.ReadAllText(hosts_file).Trim());
        }

        /// <summary>
        /// AddHosts
        /// </summary>
        /// <param name="list"></param>
        /// <returns>-1错误，0无影响，1有写入</returns>
        public static int AddHosts(string list)
        {
            return AddHosts(list, true);
        }

        /// <summary>
        /// With write false the merge is computed and 1 or 0 is still returned, but the file is
        /// left untouched.
        /// </summary>
        public static int AddHosts(string list, bool write)
        {
            string hosts_file = RyFiles.GetRealPath("<sys>\\drivers\\etc\\hosts");
            string content = RyFiles.ReadAllText(hosts_file).Trim();
            List<HostInfo> hosts = GetHosts(content);
            List<HostInfo> lsnew = GetHosts(list);
            bool change = false;
            for (int i = 0; i < lsnew.Count; i++)
            {
                // Comment lines in the request are ignored.
                if (lsnew[i].Comment.Length == 0)
                {
                    bool isExist = false;
                    // The scan runs backwards so that RemoveAt does not shift entries that have
                    // not been visited yet; domains are compared case-insensitively.
                    for (int j = hosts.Count - 1; j >= 0; j--)
                    {
                        if (hosts[j].Comment.Length == 0 &&
                            lsnew[i].Domain.ToLower() == hosts[j].Domain.ToLower())
                        {
                            // "!a.test" without an IP removes every entry for that domain.
                            if (lsnew[i].IP.Length == 0 && lsnew[i].IsDel)
                            {
                                hosts.RemoveAt(j);
                                isExist = true;
                                change = true;
                                continue;
                            }
                            else
                            {
                                // An entry for the same domain with a different IP is removed, and
                                // the new pair is appended unless it is already there. A delete
                                // marker leaves such an entry alone.
                                if (lsnew[i].IP != hosts[j].IP)
                                {
                                    if (!lsnew[i].IsDel)
                                    {
                                        hosts.RemoveAt(j);
                                        change = true;
                                    }
                                    continue;
                                }
                                else
                                {
                                    if (lsnew[i].IsDel)
                                    {
                                        hosts.RemoveAt(j);
                                        change = true;
                                    }
                                    isExist = true;
                                    continue;
                                }
                            }
                        }
                    }
                    if (!isExist && !lsnew[i].IsDel)
                    {
                        change = true;
                        hosts.Add(lsnew[i]);
                    }
                }
            }

            if (change)
            {
                if (write)
                {
                    try
                    {
                        content = ""; 
                        for (int i = 0; i < hosts.Count; i++)
                        {
                            if (content.Length > 0)
                            {
                                content += "\r\n";
                            }

                            if (hosts[i].Comment.Length > 0)
                            {
                                content += hosts[i].Comment;
                            }
                            else
                            {
                                content += hosts[i].IP + "\t" + hosts[i].Domain;
                            }
                        }
                        RyFiles.WriteAllText(hosts_file, content, System.Text.Encoding.UTF8);
                    }
                    catch
                    {
                        return -1;
                    }
                }
            }
            else
            {
                return 0;
            }
            return 1;
        }

        public static int AddHosts(HostInfo item)
        {
            return AddHosts(item.IP + "\t" + item.Domain);
        }

        public static int AddHosts(string ip, string domain)
        {
            return AddHosts(ip + "\t" + domain);
        }

        /// <summary>
        /// Matching is by exact IP plus case-insensitive domain. An empty IP removes every entry
        /// for the domain, and with an empty domain as well, it also matches comment entries, since
        /// their IP and Domain are both empty.
        /// </summary>
        public static int DelHosts(HostInfo item)
        {
            string hosts_file = RyFiles.GetRealPath("<sys>\\drivers\\etc\\hosts");
            List<HostInfo> hosts = GetHosts(RyFiles.ReadAllText(hosts_file).Trim());
            bool change = false;
            for (int i = hosts.Count - 1; i >= 0; i--)
            {
                if (hosts[i].IP == item.IP && hosts[i].Domain.ToLower() == item.Domain.ToLower())
                {
                    hosts.RemoveAt(i);
                    change = true;
                }
                else if (item.IP.Length == 0 && hosts[i].Domain.ToLower() == item.Domain.ToLower())
                {
                    hosts.RemoveAt(i);
                    change = true;
                }
            }

            // The text is rebuilt even when nothing matched, but it is written only when something
            // was removed.
            string content = "";
            for (int i = 0; i < hosts.Count; i++)
            {
                if (content.Length > 0)
                {
                    content += "\r\n";
                }

                if (hosts[i].Comment.Length > 0)
                {
                    content += hosts[i].Comment;
                }
                else
                {
                    content += hosts[i].IP + "\t" + hosts[i].Domain;
                }
            }

            if (change)
            {

                try
                {
                    RyFiles.WriteAllText(hosts_file, content, System.Text.Encoding.UTF8);
                }
                catch
                {
                    return -1;
                }
            }
            else
            {
                return 0;
            }
            return 1;
        }

        public static int DelHosts(string ip, string domain)
        {
            return DelHosts(new HostInfo { IP = ip, Domain = domain });
        }

    }

    /// <summary>
    /// A non-empty Comment marks a whole comment line, and serialization then ignores IP and
    /// Domain. IsDel is set by the parser for "!"-prefixed request lines.
    /// </summary>
    public class HostInfo
    {
        public bool IsDel { get; set; } = false;
        public string IP { get; set; } = "";
        public string Domain { get; set; } = "";
        public string Comment { get; set; } = "";
    }
}
