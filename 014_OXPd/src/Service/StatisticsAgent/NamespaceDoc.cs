/*
 * Declares an empty internal class that gives this namespace a type.
 */
namespace OXPd.Service.StatisticsAgent {
    internal class NamespaceDoc {
    }
}
