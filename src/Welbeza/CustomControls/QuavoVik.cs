/*
 * Renders a Flash movie for a discussion: the video annotation movie when VideoOnly is true, and
 * the media editor movie otherwise. Each Render first loads the current user's XML record to get
 * the login name, display name and server address. It then builds a FlashVars string from those
 * values plus the session, tenant, language, discussion id, read-only flag, reviewer list and a
 * packed list of localized texts. Render reads the properties directly, so they must be set before
 * the control renders. In video mode it also writes inline script with an event registry, a
 * comment counter and resize functions that find the object by this control's ID.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Reflection;

using System.Web;
using System.Web.UI;
using FluorineFx;

using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using System.Text;

using System.Web.Services;
using Welbeza.BusinessEntity;

namespace Welbeza.CustomControls
{
    public class QuavoVik : WebControl
    {
        /// <summary>
        /// This padding is added to the control's Width before the object is written, and to the
        /// width passed to the script resize functions; with Width 640 the object is 651 wide.
        /// </summary>
        const double PADDED_WIDTH = 11;
        /// <summary>
        /// Plays the same role for height: Height 360 gives an object 453 high.
        /// </summary>
        const double PADDED_HEIGHT = 93;

        private string m_Language;
        private string m_ThemeName;
        private ulong m_DiscussionId;
        private string m_SessionID = null;
        private bool m_VideoOnly = true;
        private string m_UserID = null;
        private string m_TenantName = null;
        private bool m_ReadOnly = false;
        private bool m_ProfilePictureEnabled = false;
        /// <summary>
        /// Starts as an empty list; the setter accepts null, which Render treats the same as an
        /// empty list.
        /// </summary>
        private ArrayList m_ReviewerList = new ArrayList();
        private string m_UserLoginName = null;
        private string m_UserName = null;
        /// <summary>
        /// Set from the InternetAddress application setting in GetUserAttributes and passed to the
        /// video movie as alserver.
        /// </summary>
        string m_IPAddress = null;

        public QuavoVik()
        {
        }

        #region Properties

        public string SessionID
        {
            get { return m_SessionID; }
            set { m_SessionID = value; }
        }

        public bool VideoOnly
        {
            get { return m_VideoOnly; }
            set { m_VideoOnly = value; }
        }

        public string UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        public string TenantName
        {
            get { return m_TenantName; }
            set { m_TenantName = value; }
        }

        public string Language
        {
            get { return m_Language; }
            set { m_Language = value; }
        }

        public string ThemeName
        {
            get { return m_ThemeName; }
            set { m_ThemeName = value; }
        }

        public ulong DiscussionId
        {
            get { return m_DiscussionId; }
            set { m_DiscussionId = value; }
        }

        /// <summary>
        /// Identifies if discussion is in read-only mode
        /// </summary>
        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        /// <summary>
        /// Identifies if customizations are enabled.
        /// Customizations include show user profile pictures on comments.
        /// </summary>
        public bool ProfilePictureEnabled
        {
            get { return m_ProfilePictureEnabled; }
            set { m_ProfilePictureEnabled = value; }
        }

        /// <summary>
        /// Render reads every entry as a string login, so an entry of any other type makes its
        /// foreach cast throw.
        /// </summary>
        public ArrayList ReviewerList
        {
            get { return m_ReviewerList; }
            set { m_ReviewerList = value; }
        }

        #endregion

        protected override void Render(HtmlTextWriter writer)
        {
            // This call must come first, because it sets the login name, display name and server
            // address that the FlashVars below use. If reading fails partway, any field it had not
            // yet reached keeps its earlier value.
            GetUserAttributes();

            // An unset Width or Height has Value 0, so the object is then 11 wide and 93 high.
            double currentWidth = Width.Value + PADDED_WIDTH;
            double currentHeight = Height.Value + PADDED_HEIGHT;

            string reviewerList = "";
            if (m_ReviewerList != null && m_ReviewerList.Count > 0)
            {
                // Every login is followed by a semicolon, including the last one: logins a and b
                // give "a;b;", while an empty or null list gives an empty string.
                foreach (string login in m_ReviewerList)
                {
                    reviewerList += login + ";";
                }
            }

            string strLocalizedStrings = "";
            string strFlashVars = "";
            string strContentURL = "";
            // The user's, session's and tenant's values, the reviewer list and the localized strings
            // go through EncodeSpecialCharacters, so that none of them can end the FlashVars attribute
            // or add a key. The numbers, bools and theme name are concatenated as they are.
            ALSpecialCharHandling.EncodeSpecialCharacters(ref m_UserName);
            ALSpecialCharHandling.EncodeSpecialCharacters(ref reviewerList);
            string loginName = m_UserLoginName, sessionID = m_SessionID, tenantName = m_TenantName, language = m_Language, userID = m_UserID;
            ALSpecialCharHandling.EncodeSpecialCharacters(ref loginName);
            ALSpecialCharHandling.EncodeSpecialCharacters(ref sessionID);
            ALSpecialCharHandling.EncodeSpecialCharacters(ref tenantName);
            ALSpecialCharHandling.EncodeSpecialCharacters(ref language);
            ALSpecialCharHandling.EncodeSpecialCharacters(ref userID);

            if (m_VideoOnly)
            {
                // Video mode uses the keyed text list, where each entry carries its own key.
                strLocalizedStrings = GetLocalizedStrings();
                ALSpecialCharHandling.EncodeSpecialCharacters(ref strLocalizedStrings);

                // Booleans concatenate as True or False and doubles in their default text form, so
                // ReadOnly false and Height 360 give readonly=False and dheight=360. These keys
                // are long names; the media branch sends the same values under different short
                // keys.
                strFlashVars =
                         "lostrs=" + strLocalizedStrings +
                         "&lname=" + loginName +
                         "&luserName=" + m_UserName +
                         "&alserver=" + m_IPAddress +
                         "&dheight=" + Height.Value +
                         "&dwidth=" + Width.Value +
                         "&discussionid=" + m_DiscussionId +
                         "&sessionid=" + sessionID +
                         "&tenantname=" + tenantName +
                         "&language=" + language +
                         "&userid=" + userID +
                         "&readonly=" + m_ReadOnly +
                         "&reviewers=" + reviewerList;

                // The tenant name forms part of the movie path. The whole URL is attribute-encoded
                // once and then placed in both the data attribute and the movie param.
                strContentURL = HttpUtility.HtmlAttributeEncode(Welbeza.Solutions.ALSolutionCommon.AppendLastModifiedOn("/" + m_TenantName + "/Common/Swf/alvideoannotation.swf"));

                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.AddAttribute("type", "text/javascript");
                writer.AddAttribute("Language", "Javascript");
                writer.RenderBeginTag(HtmlTextWriterTag.Script);

                // VAEvent keeps one handler and one parameter value per event name, so subscribing
                // again replaces the earlier handler. Subscribing to OnAllCommentsSaved while
                // commentcnt is below 1 fires that event at once, so a late subscriber still runs
                // when no comment is counted. fire returns the handler's result, or nothing when
                // no handler is registered.
                writer.Write("var VAEvent = function(){var eventList = new Array(); var paramlist = new Array(); this.subscribe = function(evtName,params,fn){ eventList[evtName] = fn; paramlist[evtName] = params; if(evtName == 'OnAllCommentsSaved'){ if(commentcnt < 1){ VAEvents.fire(evtName);}}}; this.fire = function(evtName) {if(eventList[evtName] != null) {return eventList[evtName](paramlist[evtName]);}else {}\t};};");

                // A page-wide counter shared by incrrefcount and decrrefcount, and checked when
                // OnAllCommentsSaved is subscribed.
                writer.Write("var commentcnt = 0;");

                writer.Write("var videoapprovals = true;");

                writer.Write("var VAEvents = new VAEvent();");

                writer.Write(" function incrrefcount(){ commentcnt = commentcnt + 1; }");

                // Fires OnAllCommentsSaved each time a decrement leaves the count below 1, for
                // example after two increments and two decrements. Further decrements make the
                // count negative and fire the event again.
                writer.Write("function decrrefcount(){ commentcnt = commentcnt - 1; if(commentcnt < 1) {VAEvents.fire('OnAllCommentsSaved');}}");

                // Both resize functions set the object's size to the given width and height plus
                // the same padding used on the server, so alvamax(640,360) gives 651 by 453. They
                // only work while the object carries this control's ID.
                writer.Write("function alvamax(mWidth,mHeight){document.getElementById('" + this.ID + "').width= mWidth+" + PADDED_WIDTH + ";document.getElementById('" + this.ID + "').height= mHeight+" + PADDED_HEIGHT + ";}");

                writer.Write("function alvamin(mWidth,mHeight){ document.getElementById('" + this.ID + "').width= mWidth+" + PADDED_WIDTH + ";document.getElementById('" + this.ID + "').height= mHeight+" + PADDED_HEIGHT + ";}");

                // Closes the script element; the later RenderEndTag closes the enclosing div.
                writer.RenderEndTag();

                // The object is written as raw markup with single-quoted attributes, so the user's,
                // session's and tenant's values in them are encoded above.
                writer.Write("<object  id='" + this.ID + "' type='application/x-shockwave-flash' width='" + currentWidth + "' height='" + currentHeight + "'  data='" + strContentURL + "'>");
                writer.Write("<param name='allowscriptaccess' value='samedomain' />");
                writer.Write("<param name='winmode' value='transparent' />");
                writer.Write("<param name='FlashVars' value ='" + strFlashVars + "'/>");
                writer.Write("<param name='movie' value='" + strContentURL + "' />");
                writer.Write("</object>");

                // Closes the div opened at the start of the video branch.
                writer.RenderEndTag();

            }
            else
            {
                // Media mode uses a plain list of texts, each followed by a semicolon, with no
                // keys.
                strLocalizedStrings = GetLocalizedStringsForMedia();
                ALSpecialCharHandling.EncodeSpecialCharacters(ref strLocalizedStrings);

                // ln is always empty, and fn carries the whole display name. Unlike the video
                // branch, this one adds the profile picture flag and the theme name, and sends no
                // size and no server address.
                strFlashVars =
                         "lostrs=" + strLocalizedStrings +
                         "&log=" + loginName +
                         "&fn=" + m_UserName +
                         "&ln=" + "" +
                         "&did=" + m_DiscussionId +
                         "&sid=" + sessionID +
                         "&tn=" + tenantName +
                         "&l=" + language +
                         "&uid=" + userID +
                         "&r=" + m_ReadOnly +
                         "&rvs=" + reviewerList +
                         "&ppe=" + m_ProfilePictureEnabled +
                         "&thn=" + m_ThemeName;

                strContentURL = HttpUtility.HtmlAttributeEncode(Welbeza.Solutions.ALSolutionCommon.AppendLastModifiedOn("/" + m_TenantName + "/Common/Swf/MediaEditor.swf"));
                // The object is sized to 100% of its container rather than to the padded control
                // size, and this mode writes no script and no wrapping div.
                writer.Write("<object  id='" + this.ID + "' type='application/x-shockwave-flash' width='100%' height='100%'  data='" + strContentURL + "'>");
                writer.Write("<param name='allowscriptaccess' value='samedomain' />");
                writer.Write("<param name='FlashVars' value ='" + strFlashVars + "'/>");
                writer.Write("<param name='movie' value='" + strContentURL + "' />");
                writer.Write("</object>");
            }
        }

        public void Initialize()
        {

        }

        public  void GetComments()
        {

        }

        /// <summary>
        /// Gets the localized strings for this control
        /// </summary>
        /// <returns>localized strings</returns>
        private string GetLocalizedStrings()
        {
            // Each text is looked up for this tenant by resource set and key, with an English text
            // as the last argument. It is then wrapped as KEY$ALSEP$text$ALNXT$, so the whole
            // result ends with an end marker. Because every text carries its key, the entries are
            // not told apart by their position.
            StringBuilder sbLocalizedStrings = new StringBuilder();

            sbLocalizedStrings.Append("LABEL_VIDEO$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "CC_QuavoVik_Video_Shared", "Video") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_VIEW_COMMENTS$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "ViewComments_Shared", "View Comments") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_ADDCOMMENTS$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "AddComment_Shared", "Add Comment") + "$ALNXT$");

            // This text is read from the ALErrorResource set, while the labels around it use
            // ALResource.
            sbLocalizedStrings.Append("ERR_NOCOMMENTSFOUND$ALSEP$" + Localization.GetString("ALErrorResource", this.TenantName, "ERR_QuavoVik_NoCommentsFound", "No Comments found here") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_SAVE$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "Save_Shared", "Save") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_CANCEL$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "Cancel_Shared", "Cancel") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_TEXT$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "Text_Shared", "Text") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_PEN$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "CC_QuavoVik_Pen_Shared", "Pen") + "$ALNXT$");
           
            sbLocalizedStrings.Append("LABEL_FRAME$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "CC_QuavoVik_Frame_Shared", "Frame") + "$ALNXT$");
          
            sbLocalizedStrings.Append("LABEL_POINTER$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "CC_QuavoVik_Pointer_Shared", "Pointer") + "$ALNXT$");
           
            sbLocalizedStrings.Append("LABEL_DELETE$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "Delete_Shared", "Delete") + "$ALNXT$");
           
            sbLocalizedStrings.Append("LABEL_BY$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "By_Shared", "By") + "$ALNXT$");
           
            sbLocalizedStrings.Append("LABEL_CONFRIM$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "Confirm_Shared", "Confirm") + "$ALNXT$");
           
            sbLocalizedStrings.Append("LABEL_OK$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "OK_Shared", "Ok") + "$ALNXT$");
           
            // This text is read from the ALJSResource set.
            sbLocalizedStrings.Append("LABEL_CONFIRMDELETION$ALSEP$" + Localization.GetString("ALJSResource", this.TenantName, "Cnfm_ConfirmDeletion", "Do you want to delete") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_SELREVIEWER$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "CC_QuavoVik_SelReviewer", "Select reviewer") + "$ALNXT$");

            sbLocalizedStrings.Append("LABEL_ALL$ALSEP$" + Localization.GetString("ALResource", this.TenantName, "All_Shared", "All") + "$ALNXT$");

            return sbLocalizedStrings.ToString();
        }

        /// <summary>
        /// Builds the media editor's text list: texts only, each followed by a semicolon, so the
        /// last entry ends with one too. The entries carry no keys, so only their position tells
        /// them apart. Inserting, removing or moving one shifts every later position.
        /// </summary>
        private string GetLocalizedStringsForMedia()
        {
            StringBuilder sbLocalizedStrings = new StringBuilder();

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Indicator_Loadingdocument", "Loading document") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Indicator_SavingChanges", "Saving changes") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Indicator_CreatingDocument", "Creating print document") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Label_Delete", "Delete") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Label_Reply", "Reply") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_HideComment", "Hide Comments") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_ShowComment", "Show Comments") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Label_Comments", "Comments") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Label_SearchDocument", "Search document") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_Search", "Search") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_NextResult", "Next Result") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_PreviousResult", "Previous Result") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Label_Page", "Page") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_NextPage", "Next Page") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_PreviousPage", "Previous Page") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_Comment", "Make a Comment") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_Area", "Make a Area") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_Highlight", "Create a Highlight") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_Strikeout", "Strikeout text") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_Hand", "Hand Mode") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_ZoomIn", "Zoom In") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Tooltip_ZoomOut", "Zoom Out") + ";");


            // The Close text is appended here and again further down, so it fills two positions in
            // the list.
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_Close", "Close") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_Cancel", "Cancel") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_Download", "Download") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_Save", "Save") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Label_Alert", "Alert") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Label_Delete_Confirmation", "Do you really want to delete?") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_Yes", "Yes") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_No", "No") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_Ok", "Ok") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Button_Close", "Close") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Warning_UnsavedAnnotations", "You have few unsaved annotations. Do you really want to close?") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Unlike_Link", "Unlike") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Agree_Text", "agree") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "MA_Lablel_Agreed_List", "People who agree") + ";");

            // The twelve month abbreviations follow in calendar order, starting with January.
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "January_Short_Shared", "Jan") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "Febuary_Short_Shared", "Feb") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "March_Short_Shared", "Mar") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "April_Short_Shared", "Apr") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "May_Short_Shared", "May") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "June_Short_Shared", "Jun") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "July_Short_Shared", "Jul") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "August_Short_Shared", "Aug") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "September_Short_Shared", "Sep") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "October_Short_Shared", "Oct") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "November_Short_Shared", "Nov") + ";");
            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "December_Short_Shared", "Dec") + ";");

            sbLocalizedStrings.Append(Localization.GetString("ALResource", this.TenantName, "Alert_InvalidSession", "Your Session is no longer Valid") + ";");

            return sbLocalizedStrings.ToString();
        }
        /// <summary>
        /// Reads the current user's record from an XML file named after the user ID in the data
        /// folder for this tenant and user. From it the method sets the login name and display
        /// name, then the server address. Any exception is caught and discarded. So on a missing
        /// file, a missing element or a failed lookup, the method returns quietly. Fields set
        /// before the failure keep their new values, and the rest keep their old ones.
        /// </summary>
        private void GetUserAttributes()
        {
            StringBuilder userAttributesXMLPath = null;
            XPathDocument xPathDoc = null;
            XPathNavigator xPathNav = null;

            try
            {
                userAttributesXMLPath = new StringBuilder(100);
                // The user ID plus ".xml" is appended directly to the folder path with no
                // separator added; for user ID 42 the file name part is 42.xml.
                userAttributesXMLPath.AppendFormat("{0}{1}.xml", Welbeza.Solutions.ALSolutionCommon.GetDataFolderPath(this.TenantName, this.UserID), this.UserID);
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs in the file are skipped, and with no resolver no external entity is fetched
                // while reading.
                readerSettings.DtdProcessing = DtdProcessing.Ignore;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(userAttributesXMLPath.ToString(), readerSettings))
                {
                    // XPathDocument loads the whole file into memory, so the navigator below still
                    // works after the reader is disposed.
                    xPathDoc = new XPathDocument(reader);
                }
                xPathNav = xPathDoc.CreateNavigator();

                // Selects a root element named USER; if there is none, userNode is null, and the
                // next line throws into the catch.
                XPathNavigator userNode = xPathNav.SelectSingleNode("USER");

                this.m_UserLoginName = userNode.SelectSingleNode("LOGINNAME").Value;

                // The whole USER element's XML is passed to FormatUserName together with the
                // tenant and language, and the result becomes the display name.
                m_UserName = ALCommon.FormatUserName(userNode.OuterXml, this.TenantName, this.Language);
                // This setting is read on every render and is null when it is absent from the
                // configuration.
                m_IPAddress = ConfigurationManager.AppSettings.Get("InternetAddress");
            }
            catch
            {
            }
       }
    }
}
