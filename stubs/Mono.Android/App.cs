// Stand-in for Mono.Android (Android.App, Android.Content, Android.OS and their neighbours): only what the app
// calls, plus Host, which does the device's part of starting the app (manifest, [Application], MainLauncher).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label;
        public bool MainLauncher;
    }

    public class ApplicationAttribute : Attribute
    {
        public bool AllowBackup;
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Host.Callbacks.Add(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
        }
    }

    public class Activity : Context
    {
        public View ContentView;
        public List<Dialog> Dialogs = new List<Dialog>();
        public LayoutInflater LayoutInflater => new LayoutInflater();
        public ContentResolver ContentResolver => new ContentResolver();

        protected internal virtual void OnCreate(Bundle savedInstanceState) => Host.Callbacks.ForEach(c => c.OnActivityCreated(this, savedInstanceState));

        /// <summary>
        /// Does nothing in this stub, whereas Android's default finishes the activity.
        /// </summary>
        public virtual void OnBackPressed() { }

        protected virtual void OnDestroy() { }

        public void SetContentView(int layoutResID) => ContentView = Host.Inflate(layoutResID);

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void StartActivity(Intent intent) => Host.Start(intent);
    }

    public class Dialog
    {
        readonly Activity owner;
        public View ContentView;
        public Window Window = new Window();

        public Dialog(Context context) => owner = (Activity)context;

        public void SetContentView(int layoutResID) => ContentView = Host.Inflate(layoutResID);

        public T FindViewById<T>(int id) where T : View => (T)ContentView?.FindViewById(id);

        /// <summary>
        /// Ignored here, so back never cancels a dialog by itself; on Android a cancelable dialog
        /// closes on back.
        /// </summary>
        public void SetCancelable(bool flag) { }

        public void Show() => owner.Dialogs.Add(this);

        public void Dismiss() => owner.Dialogs.Remove(this);
    }

    public enum ProgressDialogStyle { Spinner }

    public class ProgressDialog : Dialog
    {
        public string Message;
        public int Progress, Max;

        public ProgressDialog(Context context) : base(context) { }

        public void SetMessage(string message) => Message = message;

        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    /// <summary>
    /// The device's side: the app's main thread, which runs its callbacks and the continuations of its awaits one at
    /// a time; its activities (the last is in front), its lifecycle callbacks and its layouts, read from
    /// Resources/layout beside the app.
    /// </summary>
    public static class Host
    {
        public static readonly List<Activity> Activities = new List<Activity>();
        internal static readonly List<Application.IActivityLifecycleCallbacks> Callbacks = new List<Application.IActivityLifecycleCallbacks>();
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Type resource;

        public static Activity Front => Activities.LastOrDefault();

        static Host() => new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new MainThread());
            foreach (var work in queue.GetConsumingEnumerable())
                work();
        }) { IsBackground = true }.Start();

        class MainThread : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        }

        /// <summary>
        /// Runs the action on the main thread and waits for it and for what it queued there, such as an activity it
        /// started; what it throws is thrown here.
        /// </summary>
        public static void Run(Action action)
        {
            var done = new TaskCompletionSource();
            queue.Add(() =>
            {
                try
                {
                    action();
                    queue.Add(() => done.SetResult());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Starts the app as a new process: the manifest, the [Application] class, then the MainLauncher activity.</summary>
        public static void Launch(Assembly assembly) => Run(() =>
        {
            Activities.Clear();
            Callbacks.Clear();
            Xamarin.Essentials.AppInfo.PackageName = (string)XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Attribute("package");
            var types = assembly.GetTypes();
            resource = types.Single(t => t.Name == "Resource");
            var application = (Application)Activator.CreateInstance(types.Single(t => t.IsDefined(typeof(ApplicationAttribute))), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            Start(new Intent(application, types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
        });

        /// <summary>As on Android, the activity starts on the main thread once the current work there is done.</summary>
        internal static void Start(Intent intent) => queue.Add(() =>
        {
            var activity = (Activity)Activator.CreateInstance(intent.Type);
            activity.OnCreate(null);
            if (Front != null)
                Callbacks.ForEach(c => c.OnActivityPaused(Front));
            Callbacks.ForEach(c => c.OnActivityResumed(activity));
            Activities.Add(activity); // last, so that whoever sees it in front sees it resumed
        });

        internal static View Inflate(int layoutResID)
        {
            string name = resource.GetNestedType("Layout").GetFields().Single(f => (int)f.GetValue(null) == layoutResID).Name;
            return Build(XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")));
        }

        static View Build(XElement element)
        {
            var type = typeof(View).Assembly.GetTypes().Single(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type);
            string id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
            if (id != null)
                view.Id = (int)resource.GetNestedType("Id").GetField(id.Replace("@+id/", "")).GetValue(null);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }
}

namespace Android.Content
{
    public class Context { }

    public class ContentResolver { }

    public class Intent
    {
        public Type Type;

        public Intent(Context packageContext, Type type) => Type = type;
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uri;

        Uri(string uri) => this.uri = uri;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uri;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            static readonly string androidId = Random.Shared.NextInt64().ToString("x16");

            /// <summary>
            /// A random value for each run of the process here, whereas Android keeps the same
            /// value across runs; every other name gives null here.
            /// </summary>
            public static string GetString(Content.ContentResolver resolver, string name) => name == AndroidId ? androidId : null;
        }
    }
}

namespace Java.Lang
{
    public class Object { }
}
