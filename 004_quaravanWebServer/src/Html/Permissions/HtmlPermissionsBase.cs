#nullable disable 
using quaravan.WebServer.Log;
using System;
using System.Collections.Generic;

namespace quaravan.WebServer.Html.Permissions
{
    /// <summary>
    /// Base link of the single logic behind the permissions
    /// </summary>
    public class HtmlPermission
    {
        /// <summary>
        /// Permission placeholder unique identifier that will be converted in the respective permission result
        /// </summary>
        public string Tag { get; private set; }
        /// <summary>
        /// Permission result
        /// </summary>
        public bool IsPermitted { get; private set; }

        /// <summary>
        /// True to consider the <see cref="IsPermitted"/> while checking for the placeholder permissions
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Main contructor
        /// </summary>
        /// <param name="uniqueTag"><see cref="Tag"/></param>
        /// <param name="permitted"><see cref="IsPermitted"/></param>
        public HtmlPermission(string uniqueTag, bool permitted)
        {
            // A new permission starts inactive, so it has no effect on IsPermitted until Activate
            // is called with its tag.
            Tag = uniqueTag;
            IsPermitted = permitted;
            IsActive = false;
        }
    }

    /// <summary>
    /// Class determining the computation of the final permission state from a menu of <see cref="HtmlPermission"/>
    /// </summary>
    public abstract class HtmlPermissionsBase
    {
        /// <summary>
        /// List of the implemented <see cref="HtmlPermission"/>
        /// </summary>
        /// <returns>General listing of the <see cref="HtmlPermission"/></returns>
        abstract public IEnumerable<HtmlPermission> GetAll();

        /// <summary>
        /// True if all <see cref="HtmlPermission.IsActive"/> marked <see cref="HtmlPermission"/> are actually permitted
        /// </summary>
        /// <returns>True to access the placeholder conditioned content, false otherwise</returns>
        internal bool IsPermitted()
        {
            // Inactive permissions are ignored. With none active, or an empty list, the result is
            // true.
            foreach (HtmlPermission htmlPerm in GetAll())
            {
                if (htmlPerm.IsActive && !htmlPerm.IsPermitted)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Activates the <see cref="HtmlPermission"/> that shares the same tag
        /// </summary>
        /// <param name="tag"><see cref="HtmlPermission.Tag"/></param>
        /// <returns>True if a <see cref="HtmlPermission"/> is found, false otherwise</returns>
        internal bool Activate(string tag)
        {
            return Toggle(tag, true);
        }

        /// <summary>
        /// Deactivates the <see cref="HtmlPermission"/> that shares the same tag
        /// </summary>
        /// <param name="tag"><see cref="HtmlPermission.Tag"/></param>
        /// <returns>True if a <see cref="HtmlPermission"/> is found, false otherwise</returns>
        internal bool Deactivate(string tag)
        {
            return Toggle(tag, false);
        }

        private bool Toggle(string tag, bool doActivate)
        {
            // Matching below ignores case anyway, so the uppercasing only changes how an unknown
            // tag appears in the log. tag must not be null.
            tag = tag.ToUpperInvariant(); //hardcoded generic tags
            foreach (HtmlPermission htmlPerm in GetAll())
            {
                // Only the first permission with a matching tag is toggled.
                if (tag.Equals(htmlPerm.Tag, StringComparison.OrdinalIgnoreCase))
                {
                    htmlPerm.IsActive = doActivate;
                    return true;
                }
            }
            // The tag do not exist in the list of permissions of any file
            Logger.Management().Error("Unknown tag:" + tag);
            return false;
        }
    }
}
