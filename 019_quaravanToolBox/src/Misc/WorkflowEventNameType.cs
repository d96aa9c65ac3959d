/*
 * Eight names, implicitly numbered 0 to 7, with _StringInvalid_ = 7 last.
 */
namespace quaravan.ToolBox.Misc
{
    public enum WorkflowEventNameType
    {
        Ready,
        Reserved,
        Running,
        Pause,
        Suspend,
        Processing,
        Complete,
        _StringInvalid_
    }
}
