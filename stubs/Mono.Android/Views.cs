// Stand-in for Mono.Android's views, widgets, web view and bitmaps: only what the app calls. Views keep
// their state for the device to show; the web view renders nothing.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace Android.Views
{
    public class View
    {
        public int Id;

        public View FindViewById(int id) => Id == id ? this : (this as ViewGroup)?.Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    }

    public class ViewGroup : View
    {
        public List<View> Children = new List<View>();

        public void AddView(View child) => Children.Add(child);

        public class LayoutParams
        {
            public const int MatchParent = -1;
        }
    }

    public class LayoutInflater
    {
        /// <summary>
        /// The root is ignored here, whereas on Android a non-null root gets the view attached and
        /// is what comes back.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => App.Host.Inflate(resource);
    }

    public enum SoftInput { AdjustResize = 16 }

    public class Window
    {
        /// <summary>
        /// Both calls are ignored here, whereas Android applies the keyboard resize mode and the
        /// window size.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) { }

        public void SetLayout(int width, int height) { }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup { }

    public class TextView : View
    {
        public string Text;
    }

    public class ImageView : View
    {
        public Bitmap Bitmap;

        public void SetImageBitmap(Bitmap bm) => Bitmap = bm;
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs { Position = position });
            return ItemClick != null;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public int Position;
        }
    }

    /// <summary>Setting the adapter lays out every row at once; the rows are its children.</summary>
    public class ListView : AdapterView
    {
        BaseAdapter adapter;

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Children = Enumerable.Range(0, value.Count).Select(i => value.GetView(i, null, this)).ToList();
            }
        }
    }
}

namespace Android.Webkit
{
    using Android.Views;

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled;
    }

    public class WebViewClient
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>Loads nothing: each address goes into the history and is reported finished at once.</summary>
    public class WebView : View
    {
        readonly List<string> history = new List<string>();
        WebViewClient client;
        public WebSettings Settings = new WebSettings();

        public string Url => history.LastOrDefault();

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url)
        {
            history.Add(url);
            client?.OnPageFinished(this, url);
        }

        public void GoBack()
        {
            if (history.Count < 2)
                return;
            history.RemoveAt(history.Count - 1);
            client?.OnPageFinished(this, Url);
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        public int Width, Height;
    }

    public static class BitmapFactory
    {
        static readonly byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>Reads the size from a PNG's header; null for anything else.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = data.AsSpan(offset, length);
            if (length < 24 || !bytes.StartsWith(png))
                return null;
            return new Bitmap { Width = BinaryPrimitives.ReadInt32BigEndian(bytes.Slice(16)), Height = BinaryPrimitives.ReadInt32BigEndian(bytes.Slice(20)) };
        }
    }
}
