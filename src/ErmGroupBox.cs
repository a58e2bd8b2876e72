/*
 * Renders a boxed panel whose header and body come from markup templates, in one of two layouts: a
 * stack of nested decoration divs, or a modal container that can start hidden and be closed
 * through a client-side behavior. OnInit instantiates the header and content templates into child
 * controls, OnPreRender registers the ERMGB stylesheet link, and Render builds an inline style
 * string from the Style collection and picks the layout. The child controls are added to Controls
 * so they take part in the page lifecycle, but Render writes them out by hand at fixed places
 * inside its markup.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaVan.Web;
using System.Text;

namespace RentaVan.Web.Controls
{
    public class ErmGroupBox : WebControl
    {
        #region ENUM
        public enum GroupBoxHeaderBackgroundColor
        {
            Blue = 1,
            Silver = 2
        }
        #endregion

        #region Property
        public GroupBoxHeaderBackgroundColor HeaderBackground
        {
            set { _HeaderBackground = value; }
            get { return _HeaderBackground; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        [MergableProperty(false)]
        public ITemplate HeaderTemplate
        {
            get { return _headerTemplate; }
            set { _headerTemplate = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        [MergableProperty(false)]
        public ITemplate ContentTemplate
        {
            get { return _contentTemplate; }
            set { _contentTemplate = value; }
        }

        public string ModalBehaviorId { get; set; }
        public string HeaderText { get; set; }

        public bool IsShowBackground
        {
            set { _IsShowBackground = value; }
            get { return _IsShowBackground; }
        }

        /// <summary>
        /// Forces the modal layout even without a ModalBehaviorId; in that case the panel is
        /// rendered visible and no close link is written.
        /// </summary>
        public bool IsModal { get; set; }

        private bool _IsShowBackground = true;

        /// <summary>
        /// The enum values start at 1, so default(GroupBoxHeaderBackgroundColor) is not a member;
        /// initializing the field to Blue avoids that.
        /// </summary>
        private GroupBoxHeaderBackgroundColor _HeaderBackground =
            GroupBoxHeaderBackgroundColor.Blue;

        private ITemplate _contentTemplate = null;
        private ITemplate _headerTemplate = null;

        /// <summary>
        /// Hold the instantiated templates; null when the matching template was not declared, and
        /// each render step checks for that.
        /// </summary>
        private Control _headerControl = null;
        private Control _contentControl = null;

        #region HidenProperty

        /// <summary>
        /// Plain auto-properties, so the value lives in a backing field and starts as Unit.Empty;
        /// DefaultValue(350) is designer metadata and sets nothing.
        /// </summary>
        [DefaultValue(350)]
        public override Unit Width { get; set; }

        [DefaultValue(350)]
        public sealed override Unit Height { get; set; }
        #endregion
        #endregion
        #region UTILITIES

        /// <summary>
        /// Writes the group-box layout: an outer div with the client ID, a div choosing background
        /// and header classes, eleven nested decoration divs, the header h2 with HeaderText then
        /// the header template, and the content template inside box-content.
        /// </summary>
        private void BuildContent(HtmlTextWriter writer, string style)
        {
            // The outer div carries ClientID so client script can find the panel; style is the
            // inline string built in Render, after the Width when one is set.
            writer.Write("<div id='{0}' style=\"{1}{2}\">", this.ClientID, Width.IsEmpty ? "" : "width:" + Width + ";", style);
            // The second class is empty when there is neither a header template nor HeaderText;
            // otherwise Blue gives primary-cap and Silver gives second-cap, so a Silver box with
            // HeaderText and the default background writes "base-grad second-cap".
            writer.Write("<div class=\"{0} {1}\">",
                                    IsShowBackground ? "base-grad" : ""
                                , _headerControl == null &&
                                  (string.IsNullOrEmpty(HeaderText)) ? "" : HeaderBackground == GroupBoxHeaderBackgroundColor.Blue ? "primary-cap" : "second-cap");

            #region
            writer.WriteLine("<div class=\"box-background\">");
            writer.WriteLine("<div class=\"box-top\">");
            writer.WriteLine("<div class=\"box-bottom\">");
            writer.WriteLine("<div class=\"box-left\">");
            writer.WriteLine("<div class=\"box-right\">");
            writer.WriteLine("<div class=\"box-bottom-left\">");
            writer.WriteLine("<div class=\"box-bottom-right\">");
            writer.WriteLine("<div class=\"box-top-left\">");
            writer.WriteLine("<div class=\"box-top-right\">");
            writer.WriteLine("<div class=\"box-content\">");
            writer.WriteLine("<div class=\"footer-inner\">");
            writer.WriteLine("<div class=\"box-content-header\">");
            writer.WriteLine("<div class=\"box-content-header-text\">");
            writer.WriteLine("<h2>");
            if (!string.IsNullOrEmpty(HeaderText))
            {
                writer.Write(HeaderText);
            }
            if (_headerControl != null)
            {
                _headerControl.RenderControl(writer);
            }
            writer.WriteLine("</h2>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            if (_contentControl != null)
            {
                _contentControl.RenderControl(writer);
            }
            // These thirteen closings balance the two outer divs and the eleven decoration divs;
            // the two header divs were closed just above.
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            #endregion
        }

        /// <summary>
        /// Writes the modal layout: a container 500px wide unless Width is set, a heading with
        /// HeaderText and the header template, an optional close link, then the content template
        /// inside four nested divs, followed by two corner divs.
        /// </summary>
        private void RenderIsModal(HtmlTextWriter writer, string style)
        {
            writer.WriteLine("<div Id=\"{0}\" class=\"modalContainer\" style=\"width:{1}; {2};\">",
                            this.ClientID, Width.IsEmpty ? "500px" : Width.ToString(), style);

            writer.WriteLine("<div class=\"modalHeading\">");
            writer.WriteLine("<div class=\"modalHeadingText\">{0}</div>", HeaderText);
            if (_headerControl != null)
            {
                _headerControl.RenderControl(writer);
            }
            writer.WriteLine("</div>");

            // The close link calls $find with ModalBehaviorId and hides that client behavior, so
            // it is written only when an ID is given.
            if (!string.IsNullOrEmpty(ModalBehaviorId))
            {
                writer.WriteLine("<a href='javascript:void(0);' class=\"modalCloseImg\" onclick=\"$find('{0}').hide();\"></a>",
                                ModalBehaviorId);
            }

            writer.WriteLine("<div class=\"modalBottomLeft\">");
            writer.WriteLine("<div class=\"modalBottomRight\">");
            writer.WriteLine("<div class=\"modalInner\">");

            writer.WriteLine("<div class=\"modalData\">");
            if (_contentControl != null)
            {
                _contentControl.RenderControl(writer);
            }
            writer.WriteLine("</div>");

            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("<div class=\"topLeft\"></div>");
            writer.WriteLine("<div class=\"topRight\"></div>");
            writer.WriteLine("</div>");
        }
        #endregion

        #region Overrides
        protected override void OnInit(System.EventArgs e)
        {
            // Templates are instantiated before base.OnInit so their controls exist and join
            // Controls early in the lifecycle.
            if (_headerTemplate != null)
            {
                _headerControl = new Control();
                _headerTemplate.InstantiateIn(_headerControl);
                this.Controls.Add(_headerControl);
            }
            if (_contentTemplate != null)
            {
                _contentControl = new Control();
                _contentTemplate.InstantiateIn(_contentControl);
                this.Controls.Add(_contentControl);
            }
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            string cssUrl = ResHandler.ResourceUrl("ERMGB.css", true);
            // The link is registered under the key ERMGB.css, and RegisterClientScriptBlock keeps
            // one block per type and key, so several boxes on a page emit one stylesheet link.
            if(!Page.ClientScript.IsClientScriptBlockRegistered("ERMGB.css"))
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ERMGB.css",
                    "<link rel='stylesheet' type='text/css' href='" + this.Page.ResolveUrl(cssUrl) + "'/>", false);
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder style = new StringBuilder();
            // Copies each Style entry as key:value;, except that a width key is replaced by the
            // Width property when one is set; e.g. Style color:red;width:100px with Width 300px
            // gives color:red;width:300px;.
            foreach (string key in this.Style.Keys)
            {
                if (!Width.IsEmpty && key.ToLower() == "width")
                {
                    style.AppendFormat("width:{0};", this.Width);
                }
                else
                {
                    style.AppendFormat("{0}:{1};", key, this.Style[key]);
                }
            }

            // A ModalBehaviorId or IsModal selects the modal layout; only a ModalBehaviorId adds
            // display:none, so the panel starts hidden.
            if (!string.IsNullOrEmpty(ModalBehaviorId) || IsModal)
            {
                if (!string.IsNullOrEmpty(ModalBehaviorId))
                {
                    style.Append("display:none;");
                }
                RenderIsModal(writer, style.ToString());
            }
            else
            {
                BuildContent(writer, style.ToString());
            }
        }
        #endregion
    }
}
