using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    /// <summary>
    /// A project wrapps subprojects -> a subproject is basicly a string with a description
    /// <para>A project can be global or restricted to a user</para>
    /// </summary>
    public interface IProject
    {
        // Data Base
        OID Oid { get; }
        string Name { get; set; }
        bool Global { get; set; }
        string Description { get; set; }
        /// <summary>
        /// Subprojects is get-only, so changes go through AddSubproject and RemoveSubproject.
        /// </summary>
        List<ISubproject> Subprojects { get; }
        DateTime Created { get; }

        long SubprojectCount();

        bool AddSubproject(string name, string description);
        /// <summary>
        /// Removal is keyed by name alone, so a subproject's name is what identifies it within the
        /// project.
        /// </summary>
        bool RemoveSubproject(string name);
    }
}
