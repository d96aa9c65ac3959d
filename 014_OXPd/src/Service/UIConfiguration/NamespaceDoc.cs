/*
 * Declares NamespaceDoc, an internal class with no members, fields or behavior, in the
 * UIConfiguration namespace.
 */
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.Xml.Serialization;
using OXPd.Common;

namespace OXPd.Service.UIConfiguration
{
  class NamespaceDoc
  {
  }
}
