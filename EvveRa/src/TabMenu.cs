/*
 * A server control that builds an HTML unordered-list menu from a list of objects and writes it
 * out on render. Bind reads each item's ID and label properties by reflection, using the property
 * names held in IDColumn and ValueColumn. It marks the item whose ID matches CurrentID and stores
 * the finished markup in Text. Render then writes Text as it is, so Bind must run after DataSource
 * and the column properties are set.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Data;
using System.Reflection;


namespace EvveRa
{
    // 屬性控制
    [ToolboxData("<{0}:TabMenu runat=server></{0}:TabMenu>")]
    [DefaultProperty("Text")]
    public class TabMenu : System.Web.UI.WebControls.WebControl
    {
        // 產生的選單內容
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("")
        ]
        public string Text
        {
            get
            {
                // Each ViewState-backed getter calls ToString on its entry, so it depends on
                // OnInit having stored a value under that key first.
                return this.ViewState["text"].ToString();
            }

            set
            {
                this.ViewState["text"] = value;
            }
        }

        // 綁定的資料來源
        [
        Bindable(true),
        Category("Appearance")
        ]
        public Object DataSource
        {
            // DataSource is kept in a plain field rather than ViewState, so it lasts only for the
            // current request and must be set again before each Bind.
            get { return ds; }
            set { ds = value; }
        }

        // 僅含網域正確的地址
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("Default.aspx?ID=")
        ]
        public string BaseUrl
        {
            get
            {
                return this.ViewState["BaseUrl"].ToString();
            }

            set
            {
                this.ViewState["BaseUrl"] = value;
            }
        }

        // Table 的 Primary Key
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("ID")
        ]
        public string IDColumn
        {
            get
            {
                // Names a public property on every data item; Bind reads it by reflection for both
                // the link target and the current-item test.
                return this.ViewState["IDColumn"].ToString();
            }

            set
            {
                this.ViewState["IDColumn"] = value;
            }
        }

        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("Text")
        ]
        public string ValueColumn
        {
            get
            {
                // Names the property whose value, HTML-encoded, becomes the visible link text.
                return this.ViewState["ValueColumn"].ToString();
            }

            set
            {
                this.ViewState["ValueColumn"] = value;
            }
        }


        [
        Bindable(true),
        Category("Appearance")
        ]
        public string CurrentID
        {
            get
            {
                return this.ViewState["CurrentID"].ToString();
            }

            set
            {
                this.ViewState["CurrentID"] = value;
            }
        }

        // 功能
        public void Bind()
        {
            //取得資料來源
            Type t = null;

            // The items may be of any type, since each one's properties are looked up on its own
            // runtime type.
            IList data = (IList)this.DataSource;
            System.Text.StringBuilder res = new System.Text.StringBuilder();

            res.Append("<ul>\r\n");
            foreach (Object d in data)
            {
                t = d.GetType();
                res.Append("<li");

                // Both sides are compared as strings, so a CurrentID of "5" matches an item whose
                // ID property is the integer 5.
                if (this.CurrentID.Equals(t.GetProperty(this.IDColumn).GetValue(d, null).ToString()))
                    res.Append(" ID=\"Current\">\r\n");
                else
                    res.Append(">\r\n");

                // With BaseUrl "Default.aspx?ID=" and ID 5, the href becomes "Default.aspx?ID=5".
                res.Append("<a href=\"")
                    .Append(HttpUtility.HtmlAttributeEncode(this.BaseUrl + t.GetProperty(this.IDColumn).GetValue(d, null).ToString()))
                    .Append("\">")
                    .Append("<span>")
                    .Append(HttpUtility.HtmlEncode(t.GetProperty(this.ValueColumn).GetValue(d, null).ToString()))
                    .Append("</span></a>\r\n</li>\r\n");
            }
            res.Append("</ul>\r\n");

            // Keeping the markup in ViewState lets later postbacks render the same menu without
            // binding again.
            this.Text = res.ToString();
        }

        //  Render() 是負責控制元件的外觀和結構
        protected override void Render(HtmlTextWriter output)
        {
            // 目前的數值
            output.Write(Text);
        }

        // 首次
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Seeding every key with a single space keeps the getters from reaching a missing
            // entry; the DefaultValue attributes set no runtime values.
            this.ViewState["text"] = " ";
            this.ViewState["BaseUrl"] = " ";
            this.ViewState["IDColumn"] = " ";
            this.ViewState["ValueColumn"] = " ";
            this.ViewState["DivID"] = " ";
            this.ViewState["CurrentID"] = " ";
        }

        // 變數區
        private object ds = null;
    }
}
