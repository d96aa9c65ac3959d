
/*
 * Declares an internal contract with parameterless Start and Stop methods only.
 */
namespace quaravan.Core.Popup
{
    interface IPopupServer
    {
        void Start();
        void Stop();
    }
}
