/*
 * Wraps an XmlDocument whose root is <sss> with <row> children told apart by their attributes, and
 * keeps a current-row cursor across calls. Lookups by attribute name and value build XPath of the
 * form //sss/row[@name='value']. SelectNode, SelectNode2, SelectNode3, AddNode2 and AddNodeBefore
 * move the cursor, and the SetAttrValue and GetAttrValue overloads then work on that cursor row,
 * so a select or add has to come first. Most methods catch every exception and report 1 for
 * success and 0 for failure, or return a default. Any failed load resets the document to an empty
 * <sss> root.
 */
using System;
using System.Xml;

namespace quadaDex
{
    /// <summary>
    /// Storage 的摘要说明。
    /// </summary>
    /// 
    #region XML处理
    public class clsStorage
    {
        /// <summary>
        /// Always holds a parsed document. Each constructor and each failed load leaves at least
        /// the empty &lt;sss&gt; root in it.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// The cursor node. InsertAfter, InsertBefore, DeleteNode and GetNowXMLNode work on it. It
        /// is null after a lookup that finds nothing.
        /// </summary>
        private XmlNode xmlNode;
        /// <summary>
        /// The cursor as an element. Every attribute getter and setter goes through it. When it is
        /// null, the call throws inside its try, so setters return 0, typed getters return their
        /// default, and GetAttrValue(string) returns "".
        /// </summary>
        private XmlElement element;
        /// <summary>
        /// 初始化一个空的XML。
        /// </summary>
        public clsStorage()
        {
            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<sss></sss>");
        }

        /// <summary>
        /// 使用一段XML文本初始化一个DOM对象。
        /// </summary>
        /// <param name="XMLText"></param>
        public clsStorage(string XMLText)
        {
            xmlDoc = new XmlDocument();
            // Text that does not parse as XML is swallowed, and the object starts with the empty
            // root, so construction never fails on bad input.
            try
            {
                xmlDoc.LoadXml(XMLText);
            }
            catch
            {
                xmlDoc.LoadXml("<sss></sss>");
            }

        }

        /// <summary>
        /// 使用一段XML文本初始化一个DOM对象。
        /// </summary>
        /// <param name="XMLText"></param>
        /// <returns></returns>
        public int LoadFromXMLText(string XMLText)
        {
            try
            {
                xmlDoc.LoadXml(XMLText);
                return (1);
            }
            catch 
            {
                // On a parse failure the previous content is also replaced, not kept, and the
                // caller learns of it only through the 0.
                xmlDoc.LoadXml("<sss></sss>");
                return (0);
            }

        }

        /// <summary>
        /// 使用一段XML文本初始化一个DOM对象。
        /// </summary>
        /// <returns></returns>
        public int LoadEmptyXMLText()
        {
            try
            {
                xmlDoc.LoadXml("<sss></sss>");
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 使用一个XML文件初始化一个DOM对象。
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public int LoadFromFile(string FilePath)
        {
            try
            {
                xmlDoc.Load(FilePath);
                return (1);
            }
            catch 
            {
                // A missing or unreadable file, or a malformed one, resets the document to the
                // empty root before returning 0.
                xmlDoc.LoadXml("<sss></sss>");
                return (0);
            }
        }

        /// <summary>
        /// 保存XML到文件。
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <returns></returns>
        public int SaveToFile(string sFilePath)
        {
            try
            {
                // Writes whatever is currently loaded, which after a failed load is just the empty
                // <sss> root.
                xmlDoc.Save(sFilePath);
                return (1);
            }
            catch 
            {
                return (0);
            }
        }

        /// <summary>
        /// 判断是否存在指定的节点。
        /// </summary>
        /// <param name="AttrName"></param>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public int HaveNode(string AttrName, string sValue)
        {
            try
            {
                // The value is wrapped in single quotes inside the XPath, so a value containing a
                // single quote, or an attribute name that is not valid in XPath, makes the
                // expression fail. That failure is caught and reported as 0, the same as "not
                // found".
                XmlNode xn = xmlDoc.SelectSingleNode("//sss/row[@" + AttrName + "='" + sValue + "']");
                if (xn == null)
                {
                    return (0);
                }
                else
                {
                    return (1);
                }
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 选取指定的节点。
        /// </summary>
        /// <param name="AttrName"></param>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public int SelectNode(string AttrName, string sValue)
        {
            try
            {
                // Cleared first, so a lookup that finds nothing leaves no earlier selection in
                // place. Setters called afterwards return 0.
                element = null;
                xmlNode = xmlDoc.SelectSingleNode("//sss/row[@" + AttrName + "='" + sValue + "']");
                element = (XmlElement)xmlNode;

                if (element == null)
                {
                    return (0);
                }
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        public int SelectNode2(string AttrName, string sValue)
        {
            try
            {
                element = null;
                // Works as find-or-create. If no row matches, AddNode2 below appends a row that
                // carries only this attribute, makes it the cursor, and its result is returned.
                xmlNode = xmlDoc.SelectSingleNode("//sss/row[@" + AttrName + "='" + sValue + "']");
                element = (XmlElement)xmlNode;

                if (element == null)
                {
                    return (this.AddNode2(AttrName, sValue));
                }

                return (1);
            }
            catch
            {
                return (0);
            }
        }

        public int SelectNode3(XmlNode m_xmlNode)
        {
            try
            {
                element = null;
                // The node is stored before the cast. A non-element node, such as an attribute,
                // makes the cast throw, which returns 0 with xmlNode already set and element still
                // null.
                xmlNode = m_xmlNode;
                element = (XmlElement)xmlNode;
                if (element == null)
                {
                    return (0);
                }
                return (1);
            }
            catch
            {
                return (0);
            }
        }






        public int SelectNodeBySet()
        {
            // Selects the row whose NameStr attribute is "Name-100", creating that row first if
            // none exists.
            return SelectNode2("NameStr", "Name-100");
        }

        public XmlNode InsertAfter(int index)
        {
            XmlNode root = xmlDoc.SelectSingleNode("//sss");
            // XPath positions start at 1, so index 1 is the first row. The cursor node is moved if
            // it is already in the tree. Example: rows A, B, C with C as the cursor;
            // InsertAfter(1) gives A, C, B. If no row has that position, the reference is null,
            // and XmlNode.InsertAfter then puts the node first. Nothing is caught here, so errors
            // reach the caller.
            XmlNode referNode = xmlDoc.SelectSingleNode("//sss/row[" + index + "]");
            return root.InsertAfter(xmlNode, referNode);
        }

        public XmlNode InsertBefore(int index)
        {
            XmlNode root = xmlDoc.SelectSingleNode("//sss");
            // Uses the same 1-based position as InsertAfter. With a null reference,
            // XmlNode.InsertBefore appends the node at the end.
            XmlNode referNode = xmlDoc.SelectSingleNode("//sss/row[" + index + "]");
            return root.InsertBefore(xmlNode, referNode);
        }

        /// <summary>
        /// 获取指定属性及值的节点个数。
        /// </summary>
        /// <param name="AttrName"></param>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public int GetSelectNodeCount(string AttrName, string sValue)
        {
            try
            {
                // Counts every row with that attribute value, not just the first. A malformed
                // expression counts as 0.
                return xmlDoc.SelectNodes("//sss/row[@" + AttrName + "='" + sValue + "']").Count;
            }
            catch
            {
                return (0);
            }
        }


        /// <summary>
        /// 获取节点数
        /// </summary>
        /// <returns></returns>
        public int GetNodeCount()
        {
            try
            {
                // Counts only <row> elements directly under an <sss> element and ignores any other
                // child of the root.
                return xmlDoc.SelectNodes("//sss/row").Count;
            }
            catch
            {
                return (0);
            }

        }

        /// <summary>
        /// Overflow and non-numeric text both give defValue. A null string passes through
        /// Convert.ToInt32 as 0.
        /// </summary>
        private int ConvertInt(string str, int defValue)
        {
            try
            {
                return Convert.ToInt32(str);
            }
            catch
            {
                return defValue;
            }
        }

        /// <summary>
        /// Counts rows that match the first attribute and whose second attribute compares to
        /// sValue2. Relation is read with the attribute on the left: "&gt;" counts attributes above
        /// sValue2 and "&lt;" counts those below. A non-numeric attribute
        /// compares as 0, rows without the attribute are skipped, and an unknown Relation counts
        /// nothing.
        /// </summary>
        public int GetSelectNodeCount(string AttrName, string sValue, string AttrName2, string Relation, int sValue2)
        {
            try
            {
                // Example: rows with type='a' carry qty 3, 7 and "x".
                // GetSelectNodeCount("type","a","qty",">=",5) counts only 7 and gives 1. With "<"
                // and 5 it counts 3 and "x", which parses as 0, and gives 2.
                XmlNodeList rows = xmlDoc.SelectNodes("//sss/row[@" + AttrName + "='" + sValue + "']");
                int resultCount = 0;
                for (int i = 0; i < rows.Count; i++)
                {
                    XmlNode childNode = rows.Item(i);
                    XmlAttribute attr = childNode.Attributes[AttrName2];
                    if (attr != null)
                    {
                        if (Relation == ">")
                        {
                            if (ConvertInt(attr.Value, 0) > sValue2)
                            {
                                resultCount += 1;
                            }
                        }
                        else if (Relation == "<")
                        {
                            if (ConvertInt(attr.Value, 0) < sValue2)
                            {
                                resultCount += 1;
                            }
                        }
                        else if (Relation == "=")
                        {
                            if (ConvertInt(attr.Value, 0) == sValue2)
                            {
                                resultCount += 1;
                            }
                        }
                        else if (Relation == "<>")
                        {
                            if (ConvertInt(attr.Value, 0) != sValue2)
                            {
                                resultCount += 1;
                            }
                        }
                        else if (Relation == ">=")
                        {
                            if (ConvertInt(attr.Value, 0) >= sValue2)
                            {
                                resultCount += 1;
                            }
                        }
                        else if (Relation == "<=")
                        {
                            if (ConvertInt(attr.Value, 0) <= sValue2)
                            {
                                resultCount += 1;
                            }
                        }
                    }

                }
                return resultCount;
            }
            catch
            {
                return (0);
            }
        }


        /// <summary>
        /// 设置一个节点的属性。
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public int SetAttrValue(string strName, string strValue)
        {
            try
            {
                // Adds the attribute if it is missing and overwrites it if it exists, always on
                // the cursor row only.
                element.SetAttribute(strName, strValue);
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 设置一个节点的属性。
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public int SetAttrValue(string strName, bool strValue)
        {
            try
            {
                string vstrValue = "0";
                if (strValue == true)
                {
                    // A bool is stored as "1" or "0", the form GetAttrValueByBool reads back.
                    vstrValue = "1";
                }
                element.SetAttribute(strName, vstrValue);
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 设置一个节点的属性。
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public int SetAttrValue(string strName, int strValue)
        {
            try
            {
                element.SetAttribute(strName, strValue.ToString());
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 设置一个节点的属性。
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public int SetAttrValue(string strName, decimal strValue)
        {
            try
            {
                // ToString uses the current culture, and the matching getters parse with Convert
                // under the current culture. A value with a decimal separator therefore reads back
                // only under the culture that wrote it.
                element.SetAttribute(strName, strValue.ToString());
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 设置一个节点的属性。
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public int SetAttrValue(string strName, double strValue)
        {
            try
            {
                element.SetAttribute(strName, strValue.ToString());
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 设置一个节点的属性。
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public int SetAttrValue(string strName, DateTime strValue)
        {
            try
            {
                // The date is written in the current culture's default format. GetAttrValueByDate
                // parses it back with that same culture.
                element.SetAttribute(strName, strValue.ToString());
                return (1);
            }
            catch
            {
                return (0);
            }			
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <returns></returns>
        public string GetAttrValue(string strNode)
        {
            try
            {
                // XmlElement.GetAttribute returns "" for a missing attribute, so a missing
                // attribute and an empty one look the same here.
                return element.GetAttribute(strNode);
            }
            catch
            {
                return ("");
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <returns></returns>
        public bool GetAttrValue(string strNode, bool defValue)
        {
            return GetAttrValueByBool(strNode, defValue);
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <returns></returns>
        public int GetAttrValue(string strNode, int defValue)
        {
            return GetAttrValueByInt( strNode, defValue);
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <returns></returns>
        public long GetAttrValue(string strNode, long defValue)
        {
            try
            {
                // A missing attribute reads as "", which does not parse, so it gives defValue just
                // as non-numeric text or an out-of-range value does.
                return Convert.ToInt64(element.GetAttribute(strNode));
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <returns></returns>
        public decimal GetAttrValue(string strNode, decimal defValue)
        {
            return GetAttrValueByDecimal(strNode, defValue);
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <returns></returns>
        public double GetAttrValue(string strNode, double defValue)
        {
            try
            {
                // Parses with the current culture. Missing, empty or non-numeric text gives
                // defValue.
                return Convert.ToDouble(element.GetAttribute(strNode));
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <returns></returns>
        public DateTime GetAttrValue(string strNode, DateTime defValue)
        {
            return GetAttrValueByDate(strNode, defValue);
        }

        /// <summary>
        /// 获取所有属性名称
        /// </summary>
        /// <returns></returns>
        public string[] GetAttrNames()
        {
            try
            {
                // Returns null when there is no cursor, and an empty array when the cursor row has
                // no attributes.
                string[] arr = new string[element.Attributes.Count];
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = element.Attributes.Item(i).Name;
                }
                return arr;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public string GetAttrValue(string strNode, string defValue)
        {
            try
            {
                string vValue = element.GetAttribute(strNode);
                // An empty value is treated as absent and replaced by defValue.
                if (vValue == "")
                {
                    return (defValue);
                }
                else
                {
                    return (vValue);
                }
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public int GetAttrValueByInt(string strNode, int defValue)
        {
            try
            {
                return Convert.ToInt32(element.GetAttribute(strNode));
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public decimal GetAttrValueByDecimal(string strNode, decimal defValue)
        {
            try
            {
                return Convert.ToDecimal(element.GetAttribute(strNode));
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public bool GetAttrValueByBool(string strNode, bool defValue)
        {
            try
            {
                // Only the exact text "1" is true. "0", "true", an empty value or a missing
                // attribute all give false, not defValue. defValue comes back only when the call
                // throws, for example when there is no cursor.
                if (element.GetAttribute(strNode) == "1")
                {
                    return (true);
                }
                else
                {
                    return (false);
                }
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 获取指定XML节点的属性的值。
        /// </summary>
        /// <param name="strNode"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public DateTime GetAttrValueByDate(string strNode, DateTime defValue)
        {
            try
            {
                return Convert.ToDateTime(element.GetAttribute(strNode));
            }
            catch
            {
                return defValue;
            }
        }

        /// <summary>
        /// 获取根节点。
        /// </summary>
        /// <returns></returns>
        public XmlNode GetXmlRoot()
        {
            // This is the <sss> element, not the document node. DeleteNode removes children from
            // it.
            return xmlDoc.DocumentElement;
        }

        /// <summary>
        /// 获取所有节点数据
        /// </summary>
        /// <returns></returns>
        public XmlNodeList GetList()
        {
            try
            {
                // The path starts at the document root, so the node it is called on does not
                // matter. Rows come back in document order and can be handed to SelectNode3.
                return xmlDoc.DocumentElement.SelectNodes("//sss/row");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 根据XPath路径获取节点数据
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public XmlNodeList GetList(string xpath)
        {
            try
            {
                // A relative path is evaluated from the <sss> element, so "row[@k='1']" selects
                // rows. An invalid expression returns null rather than throwing.
                return xmlDoc.DocumentElement.SelectNodes(xpath);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 增加一个节点。
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public int AddNode(string strName, string strValue)
        {
            try
            {
                XmlNode root = xmlDoc.SelectSingleNode("//sss");//查找xml中的根节点
                // The new row is appended at the end with one attribute. The cursor is not moved
                // to it, unlike AddNode2.
                XmlNode node = xmlDoc.CreateElement("row");
                root.AppendChild(node);

                ((XmlElement)node).SetAttribute(strName, strValue);
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        public int AddNode2(string strName, string strValue)
        {
            try
            {
                XmlNode root = xmlDoc.SelectSingleNode("//sss");//查找xml中的根节点
                // The new row becomes the cursor, so SetAttrValue calls that follow fill in this
                // row.
                xmlNode = xmlDoc.CreateElement("row");
                root.AppendChild(xmlNode);
                element = (XmlElement)xmlNode;
                element.SetAttribute(strName, strValue);
                return (1);
            }
            catch
            {
                return (0);
            }
        }


        public int AddNodeBySet()
        {
            // Always appends a new NameStr="Name-100" row, even if one exists. SelectNodeBySet
            // reuses an existing row instead.
            return AddNode2("NameStr", "Name-100");
        }




        /// <summary>
        /// 增加一个节点在某一节点之前
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <param name="xn"></param>
        /// <returns></returns>
        public int AddNodeBefore(string strName, string strValue, XmlNode xn)
        {
            try
            {
                XmlNode root = xmlDoc.SelectSingleNode("//sss");//查找xml中的根节点
                xmlNode = xmlDoc.CreateElement("row");
                // xn has to be a direct child of the root. A null xn appends at the end. Any other
                // node throws, and the call returns 0 after xmlNode has already been set to the
                // new element that was not attached.
                root.InsertBefore(xmlNode, xn);
                element = (XmlElement)xmlNode;
                element.SetAttribute(strName, strValue);
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 获取当前XML节点。
        /// </summary>
        /// <returns></returns>
        public XmlNode GetNowXMLNode()
        {
            return (xmlNode);
        }

        /// <summary>
        /// 在XML文档中删除一个节点。
        /// </summary>
        /// <returns></returns>
        public int DeleteNode()
        {
            try
            {
                // Only a direct child of the root can be removed. A null cursor or a deeper node
                // fails and returns 0, and the cursor is left as it was.
                GetXmlRoot().RemoveChild(xmlNode);
                // The cursor is cleared after removal, so attribute calls return failure until
                // another select or add.
                xmlNode = null;
                element = null;
                return (1);
            }
            catch
            {
                return (0);
            }
        }

        /// <summary>
        /// 生成XML草稿。
        /// </summary>
        /// <returns></returns>
        public string GetXMLText()
        {
            // Gives the whole document as markup, including the <sss> root, with no XML
            // declaration unless one was loaded.
            return xmlDoc.OuterXml;
        }

        public string GetText()
        {
            // XmlDocument does not override ToString, so this gives the type's name rather than
            // the XML. The markup comes from GetXMLText.
            return xmlDoc.ToString();
        }



    }
    #endregion


}
