using System.Web.UI;

namespace RentaVan.Web.Controls
{
    /// <summary>
    /// Row checkbox of ERMGrid. The name is written exactly as given, not through a naming
    /// container, because ERMGrid.LoadPostData matches posted names by UniqueID + "_chk".
    /// </summary>
    public class ERMCheckbox : Control
    {
        private string _Name;

        public ERMCheckbox(string name)
        {
            _Name = name;
        }

        public bool Checked { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, _Name);
            if (Checked)
                writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
