/*
 * Holds process-wide defaults in static fields: an AppInfoBase that starts as a DefaultAppInfo and
 * can be replaced through InstallAppInfo, and an AppOptions instance. GetInfo forwards to
 * whichever AppInfoBase is installed when it is called. The second part adds
 * SubscribeHandleExceptions to IObservable<T>.
 */
using Seldevel.Common;

namespace Core
{
    public static class Services
    {
        private static AppInfoBase appInfo = new App.Remoting.DefaultAppInfo();
        public static AppInfoBase GetAppInfo()
        {
            return appInfo;
        }
        private static void SetAppInfo(AppInfoBase value)
        {
            appInfo = value;
        }

        public static BuildInfo GetInfo()
        {
            return GetAppInfo().GetInfo();
        }

        private static AppOptions options = new AppOptions();
        public static AppOptions GetOptions()
        {
            return options;
        }
        private static void SetOptions(AppOptions value)
        {
            options = value;
        }


        /// <summary>
        /// Later GetAppInfo and GetInfo calls see the new instance; references already handed out
        /// still point to the old one.
        /// </summary>
        public static void InstallAppInfo(AppInfoBase value)
        {
            SetAppInfo(value);
        }

    }
}

namespace Core
{
    public static class ObservableExtensions
    {
        /// <summary>Subscribes; a failure of the handler or of the source goes to onError.</summary>
        public static System.IDisposable SubscribeHandleExceptions<T>(this System.IObservable<T> source, System.Action<T> onNext, System.Action<System.Exception> onError)
        {
            // A failing onNext is caught for that item only, so the subscription keeps receiving
            // later items.
            return System.ObservableExtensions.Subscribe(source, item =>
            {
                try { onNext(item); }
                catch (System.Exception ex) { onError(ex); }
            }, onError);
        }
    }
}
