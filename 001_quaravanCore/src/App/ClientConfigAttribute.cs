using System;

namespace quaravan.Core.App
{
    /// <summary>
    /// Marks a Config property whose value is sent to the print clients and gateways (Client/Start.cs,
    /// Gateway/Start.cs).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClientConfigAttribute : Attribute
    {
    }
}
