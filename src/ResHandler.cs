/*
 * Serves files embedded in this assembly, and one-off images left in session, through a handler
 * addressed as res.aspx with the resource named by the Res query value. ResourceUrl builds those
 * addresses. The extension of Res selects the content type, the resource name prefix and how the
 * bytes are written. Responses are cached publicly for a day unless NoCache is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Reflection;
using System.Web.Caching;

namespace RentaVan.Web.Controls
{
    /// <summary>
    /// Session access is required for the dbi case, which reads and then removes a session entry.
    /// </summary>
    public class ResHandler : IHttpHandler, IRequiresSessionState
    {
        private const string HandlerPage = "res.aspx";
        internal const string ImageSessKey = "__ERM";        
        public static string ResourceUrl(string ResName,bool fgCache)
        {            
            // ResourceUrl("ERMGrid.js", false) gives res.aspx?Res=ERMGrid.js&NoCache=1; the result
            // is a relative address.
            return string.Format("{0}?Res={1}{2}",HandlerPage,ResName,fgCache?"":"&NoCache=1");                          
        }

        const string ResImagePath = "RentaVan.Web.Controls.Images.";
        const string ResScriptPath = "RentaVan.Web.Controls.Js.";
        const string ResStylePath = "RentaVan.Web.Controls.Css.";


        #region IHttpHandler Members

        /// <summary>
        /// The handler keeps no per-request state in fields, so one instance can serve many
        /// requests.
        /// </summary>
        bool IHttpHandler.IsReusable
        {
            get { return true; }
        }

        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            StreamReader rdr = null;
            Stream reader = null;
            string resName = context.Request.QueryString["Res"];            
            // The extension is the lower-cased text after the last dot; a name with no dot is used
            // whole.
            string ext = resName.Substring(resName.LastIndexOf('.') + 1).ToLower();

            // write standard HTTP header
            context.Response.Clear();
            // Cached responses vary by Res, so each resource is stored separately.
            if (context.Request.QueryString["NoCache"] == null)
            {
                context.Response.Cache.SetExpires(DateTime.Now.AddDays(1));                
                context.Response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
                context.Response.Cache.SetValidUntilExpires(false);
                context.Response.Cache.VaryByParams["Res"] = true;
            }
            else
            {
                // An expiry already in the past, together with NoCache, keeps the response out of
                // caches.
                context.Response.Cache.SetExpires(DateTime.Now.AddDays(-1));                
                context.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
            }
            

            // extract resource
            Assembly asm = Assembly.GetExecutingAssembly();
            switch (ext)
            {
                case "gif":
                case "jpg":
                case "jpeg":
                case "bmp":
                case "png":
                case "tif":
                case "tiff":
                case "ico":
                    // Rewrites the extension into the image subtype: png gives image/x-png and jpg
                    // gives image/jpeg.
                    if (ext == "jpg")
                        ext = "jpeg";
                    else if (ext == "png")
                        ext = "x-png";
                    else if (ext == "tif")
                        ext = "tiff";
                    else if (ext == "ico")
                        ext = "x-icon";
                    
                    context.Response.ContentType = "image/" + ext;
                    // Embedded names are the folder namespace plus the file name, so icon_add.png
                    // is looked up as RentaVan.Web.Controls.Images.icon_add.png.
                    resName = ResImagePath + resName;

                    reader = asm.GetManifestResourceStream(resName);
                    int cnt = Convert.ToInt32(reader.Length);
                    byte[] data = new byte[cnt];
                    reader.Read(data, 0, cnt);                    
                    context.Response.OutputStream.Write(data, 0, cnt);
                    break;

                // Name.dbi serves the bytes stored in session under Name, then removes the entry
                // so each image can be fetched only once; nothing is written when the entry is
                // missing or empty.
                case "dbi":  // res loaded from session
                    resName = resName.Substring(0, resName.Length - ".dbi".Length);
                    byte[] byts = context.Session[resName] as byte[];
                    context.Session.Remove(resName);
                    if (!Utilities.IsEmptyList(byts))
                    {
                        context.Response.ContentType = "image/*";
                        context.Response.BinaryWrite(byts);
                    }
                    break;

                case "js":                    
                case "vb":                    
                case "vbs":                        
                    // js gets text/javascript, while vb and vbs get text/vbscript.
                    context.Response.ContentType = ext == "js" ? "text/javascript" : "text/vbscript";
                    resName = ResScriptPath + resName;
                    rdr = new StreamReader(asm.GetManifestResourceStream(resName));
                    context.Response.Write(rdr.ReadToEnd());
                    break;
                case "css":
                    context.Response.ContentType = "text/css";
                    resName = ResStylePath + resName;
                    rdr = new StreamReader(asm.GetManifestResourceStream(resName));
                    context.Response.Write(rdr.ReadToEnd());
                    break;
                // xml is accepted, but no body is written.
                case "xml":
                    break;
                // Any other extension throws, failing the request.
                default:
                    throw new Exception("Unknown resource type");                    
            }

            if (rdr != null)
                rdr.Close();
            if (reader != null)
                reader.Close();
        }

        #endregion
    }
}
