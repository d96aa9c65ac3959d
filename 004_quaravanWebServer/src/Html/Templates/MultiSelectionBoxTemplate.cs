#nullable disable
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.Core.DB;
using quaravan.Core.Web;

namespace quaravan.WebServer.Html.Templates
{
    /// <summary>
    /// A reusable HTML template for a text input field that searches multiple options, and displays them on a multi select with two columnns where the user can move the element between the diferent lists. 
    /// There are two lists: available items (element no selected yet), and selected items (element already added) 
    /// There are predefined templates for users, departments, security groups, Entra ID groups, devices, projects and queues.
    /// </summary>
    internal class MultiSelectionBoxTemplate : HtmlTemplate
    {
        /// <summary>
        /// The file name and the five parameter names below are shared by every subclass. Only the
        /// text keys assigned to them differ.
        /// </summary>
        static readonly string filename = "multiSelectionBox.html";
        static readonly string PlaceholderKey = "MULTI_SELECT_BOX.PLACEHOLDER";
        static readonly string AvailableListTitleKey = "MULTI_SELECT_BOX.AVAILABLE";
        static readonly string EmptyAvailableListKey = "MULTI_SELECT_BOX.AVAILABLE.EMPTY_LIST";
        static readonly string SelectedListTitleKey = "MULTI_SELECT_BOX.SELECTED";
        static readonly string EmptySelectedListKey = "MULTI_SELECT_BOX.SELECTED.EMPTY_LIST";

        public string Filename { get { return filename; } }
        /// <summary>
        /// Maps each template parameter name to a text key such as
        /// general.selectionbox.search.placeholder. Every instance owns its own map, so changing
        /// one picker's texts does not affect another.
        /// </summary>
        private Map<string, string> textParameters = new();
        public Map<string, string> TextParameters { get { return textParameters; } }

        /// <summary>
        /// Fills all five entries with generic defaults, so a template used without a subclass
        /// still has a key for every parameter.
        /// </summary>
        public MultiSelectionBoxTemplate()
        {
            textParameters.Add(PlaceholderKey, "general.selectionbox.search.placeholder");
            textParameters.Add(EmptyAvailableListKey, "general.selectionbox.available.empty");
            textParameters.Add(AvailableListTitleKey, "general.selectionbox.available.title");
            textParameters.Add(EmptySelectedListKey, "general.selectionbox.selected.empty");
            textParameters.Add(SelectedListTitleKey, "general.selectionbox.selected.title");
        }

        /// <summary>
        /// The setters assign through the indexer and replace the default added by the constructor.
        /// Subclasses call them from their own constructors, which run after the base constructor
        /// has filled the map.
        /// </summary>
        public void SetPlaceholderText(string key) { textParameters[PlaceholderKey] = key; }
        public void SetAvailableTitle(string key) { textParameters[AvailableListTitleKey] = key; }
        public void SetAvailableEmptyText(string key) { textParameters[EmptyAvailableListKey] = key; }
        public void SetSelectedTitle(string key) { textParameters[SelectedListTitleKey] = key; }
        public void SetSelectedEmptyText(string key) { textParameters[EmptySelectedListKey] = key; }

    }

    /// <summary>
    /// Sets up the basic multiselectionbox template to display users
    /// </summary>
    internal class UsersSelectionBoxTemplate : MultiSelectionBoxTemplate
    {
        /// <summary>
        /// Replaces all five defaults with user-specific keys. Each sibling class below follows the
        /// same pattern with its own key segment, e.g. department, security_group, entra_id_group
        /// or queue.
        /// </summary>
        public UsersSelectionBoxTemplate()
        {
            SetPlaceholderText("general.selectionbox.user.search.placeholder");
            SetAvailableTitle("general.selectionbox.user.available.title");
            SetAvailableEmptyText("general.selectionbox.user.available.empty");
            SetSelectedTitle("general.selectionbox.user.selected.title");
            SetSelectedEmptyText("general.selectionbox.user.selected.empty");
        }
    }

    /// <summary>
    /// Sets up the basic multiselectionbox template to display departments
    /// </summary>
    internal class DepartmentsSelectionBoxTemplate : MultiSelectionBoxTemplate
    {
        public DepartmentsSelectionBoxTemplate()
        {
            SetPlaceholderText("general.selectionbox.department.search.placeholder");
            SetAvailableTitle("general.selectionbox.department.available.title");
            SetAvailableEmptyText("general.selectionbox.department.available.empty");
            SetSelectedTitle("general.selectionbox.department.selected.title");
            SetSelectedEmptyText("general.selectionbox.department.selected.empty");
        }
    }

    /// <summary>
    /// Sets up the basic multiselectionbox template to display user security groups
    /// </summary>
    internal class SecurityGroupsSelectionBoxTemplate : MultiSelectionBoxTemplate
    {
        public SecurityGroupsSelectionBoxTemplate()
        {
            SetPlaceholderText("general.selectionbox.security_group.search.placeholder");
            SetAvailableTitle("general.selectionbox.security_group.available.title");
            SetAvailableEmptyText("general.selectionbox.security_group.available.empty");
            SetSelectedTitle("general.selectionbox.security_group.selected.title");
            SetSelectedEmptyText("general.selectionbox.security_group.selected.empty");
        }
    }

    /// <summary>
    /// Sets up the basic multiselectionbox template to display Entra ID groups
    /// </summary>
    internal class EntraIdGroupsSelectionBoxTemplate : MultiSelectionBoxTemplate
    {
        public EntraIdGroupsSelectionBoxTemplate()
        {
            SetPlaceholderText("general.selectionbox.entra_id_group.search.placeholder");
            SetAvailableTitle("general.selectionbox.entra_id_group.available.title");
            SetAvailableEmptyText("general.selectionbox.entra_id_group.available.empty");
            SetSelectedTitle("general.selectionbox.entra_id_group.selected.title");
            SetSelectedEmptyText("general.selectionbox.entra_id_group.selected.empty");
        }
    }

    /// <summary>
    /// Sets up the basic multiselectionbox template to display devices
    /// </summary>
    internal class DevicesSelectionBoxTemplate : MultiSelectionBoxTemplate
    {
        public DevicesSelectionBoxTemplate()
        {
            SetPlaceholderText("general.selectionbox.device.search.placeholder");
            SetAvailableTitle("general.selectionbox.device.available.title");
            SetAvailableEmptyText("general.selectionbox.device.available.empty");
            SetSelectedTitle("general.selectionbox.device.selected.title");
            SetSelectedEmptyText("general.selectionbox.device.selected.empty");
        }
    }

    /// <summary>
    /// Sets up the basic multiselectionbox template to display projects
    /// </summary>
    internal class ProjectsSelectionBoxTemplate : MultiSelectionBoxTemplate
    {
        public ProjectsSelectionBoxTemplate()
        {
            SetPlaceholderText("general.selectionbox.project.search.placeholder");
            SetAvailableTitle("general.selectionbox.project.available.title");
            SetAvailableEmptyText("general.selectionbox.project.available.empty");
            SetSelectedTitle("general.selectionbox.project.selected.title");
            SetSelectedEmptyText("general.selectionbox.project.selected.empty");
        }
    }

    /// <summary>
    /// Sets up the basic multiselectionbox template to display queues
    /// </summary>
    internal class QueuesSelectionBoxTemplate : MultiSelectionBoxTemplate
    {
        public QueuesSelectionBoxTemplate()
        {
            SetPlaceholderText("general.selectionbox.queue.search.placeholder");
            SetAvailableTitle("general.selectionbox.queue.available.title");
            SetAvailableEmptyText("general.selectionbox.queue.available.empty");
            SetSelectedTitle("general.selectionbox.queue.selected.title");
            SetSelectedEmptyText("general.selectionbox.queue.selected.empty");
        }
    }

}
