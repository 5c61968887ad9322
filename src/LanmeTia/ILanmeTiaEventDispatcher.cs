/*
 * Exposes pause, quit, resume and update events, each delivering string event arguments.
 */
namespace LanmeTia
{
    public interface ILanmeTiaEventDispatcher
    {
        event CustomEventHandler<string> onPause;
        event CustomEventHandler<string> onQuit;
        event CustomEventHandler<string> onResume;
        event CustomEventHandler<string> onUpdate;
    }
}
