/*
 * Holds small data types for list items and control settings; ObjectItem can be added to list
 * controls directly and shows its Text there.
 */
using System;
using System.Windows.Forms;
namespace quadaDex.Pram
{
    public class ObjectItem
    {
        public String Text = "";
        public int ImageIndex = -1;
        public String Id = "";
        public Object Tag = null;
        /// <summary>
        /// Returning Text makes list and combo boxes show the caption instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }

    public class Control_Info
    {
        public String id = "";
        public Control control = null;
        public CValueType value_type;
        public Object defValue;
    }

    public enum CValueType
    {
        Default = 0,
        ItemIndex = 1,
        ItemText = 2,
        ObjectItem = 3
    }

    public enum SettingType
    {
        Ini = 0,//默认BS.ini
        XML = 1,//自定义配置
    }
}
