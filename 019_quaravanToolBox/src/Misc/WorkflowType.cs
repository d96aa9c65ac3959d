using System;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// The type of a device workflow, stored by its name. LogoutEvent marks the logout of a session.
    /// </summary>
    public sealed class WorkflowType : IEquatable<WorkflowType>
    {
        public static readonly WorkflowType LogoutEvent = new WorkflowType("LogoutEvent");

        private readonly string name;

        private WorkflowType(string name)
        {
            this.name = name ?? string.Empty;
        }

        public static WorkflowType Parse(string name)
        {
            if (string.Equals(name, LogoutEvent.name, StringComparison.OrdinalIgnoreCase))
            {
                return LogoutEvent;
            }
            return new WorkflowType(name);
        }

        public bool Equals(WorkflowType other)
        {
            return !ReferenceEquals(other, null) && name == other.name;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WorkflowType);
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public static bool operator ==(WorkflowType a, WorkflowType b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(WorkflowType a, WorkflowType b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
