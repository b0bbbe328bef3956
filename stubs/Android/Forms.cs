// Stand-in for Xamarin.Forms.Platform.Android (the Android backend of Xamarin.Forms), headless: Forms.Init sets
// Device.PlatformServices (RuntimePlatform "Android", the device's UI thread, timers, named sizes, OpenUri recorded
// in Stubs.Device.DeviceState) and registers the [assembly: Dependency] and [assembly: ExportRenderer] classes;
// FormsAppCompatActivity.LoadApplication runs the Forms lifecycle and shows pages (Appearing/Disappearing, layout at
// the screen size, modal stack), creating a registered renderer for each shown element; the renderer base classes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new HeadlessPlatformServices(activity.GetType().Assembly);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new HeadlessTicker());
            if (!IsInitialized)
            {
                DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
                DependencyService.Register<IDeserializer, PropertyStore>();
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            }
            IsInitialized = true;
        }

        /// <summary>For AndroidDevice.Reset: no current application, and Forms' service instances made anew (as in a new process).</summary>
        internal static void Reset()
        {
            Context = null;
            Application.ClearCurrent();
            var field = typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static);
            if (!(field?.GetValue(null) is System.Collections.IDictionary implementations)) return;
            lock (implementations)
                foreach (var data in implementations.Values)
                    data?.GetType().GetProperty("GlobalInstance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(data, null);
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(global::Android.Content.Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            UpdateSize();
            Invalidate();
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
                UpdateSize();
            OnElementPropertyChanged(sender, e);
        }

        void UpdateSize()
        {
            var density = global::Android.Content.Res.Resources.Device.DisplayMetrics.Density;
            Width = Element != null && Element.Width > 0 ? (int)(Element.Width * density) : 0;
            Height = Element != null && Element.Height > 0 ? (int)(Element.Height * density) : 0;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(global::Android.Content.Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    /// <summary>The legacy Frame renderer.</summary>
    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        [Obsolete("This constructor is obsolete as of version 2.5. Please use FrameRenderer(Context) instead.")]
        public FrameRenderer() : base(Forms.Context) { }
        public FrameRenderer(global::Android.Content.Context context) : base(context) { }
    }

    /// <summary>Creates the native web view and loads the element's source into it.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        [Obsolete("This constructor is obsolete as of version 2.5. Please use WebViewRenderer(Context) instead.")]
        public WebViewRenderer() : base(Forms.Context) { }
        public WebViewRenderer(global::Android.Content.Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Webkit.WebView(Context));
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Load();
        }

        void Load()
        {
            if (Control == null || Element == null) return;
            if (Element.Source is UrlWebViewSource url) Control.LoadUrl(url.Url);
            else if (Element.Source is HtmlWebViewSource html) Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
        }
    }

    /// <summary>
    /// The Forms activity. LoadApplication makes the app current and shows its pages; the activity lifecycle
    /// drives the app's: OnCreate→OnStart sends Start, OnRestart→OnStart sends Resume, OnPause→OnStop sends Sleep.
    /// </summary>
    public class FormsAppCompatActivity : Activity
    {
        enum Step { None, Create, Start, Restart, Resume, Pause, Stop }

        Application application;
        HeadlessPlatform platform;
        Step previous, current;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            platform = new HeadlessPlatform(application);
            platform.ShowMainPage();
        }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState) { base.OnCreate(savedInstanceState); Moved(Step.Create); }
        protected override void OnStart() { base.OnStart(); Moved(Step.Start); }
        protected override void OnRestart() { base.OnRestart(); Moved(Step.Restart); }
        protected override void OnResume() { base.OnResume(); Moved(Step.Resume); }
        protected override void OnPause() { base.OnPause(); Moved(Step.Pause); }
        protected override void OnStop() { base.OnStop(); Moved(Step.Stop); }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            platform?.Detach();
        }

        /// <summary>Forms back navigation first (top modal or main page); unhandled, the activity's own.</summary>
        public override void OnBackPressed()
        {
            if (platform != null && platform.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }

        void Moved(Step step)
        {
            previous = current;
            current = step;
            if (application == null) return;
            if (previous == Step.Create && current == Step.Start) application.SendStart();
            else if (previous == Step.Restart && current == Step.Start) application.SendResume();
            else if (previous == Step.Pause && current == Step.Stop) application.SendSleep();
        }
    }

    /// <summary>
    /// Shows the app's pages without a screen: the main page and the modal stack (as the Android platform, it is the
    /// application's navigation for modals), Appearing/Disappearing as pages come and go, layout at the screen size,
    /// and a renderer for each shown element whose type has one registered.
    /// </summary>
    sealed class HeadlessPlatform : INavigation
    {
        readonly Application application;
        readonly List<Page> modals = new List<Page>();
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> rendered = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly HashSet<Page> watched = new HashSet<Page>();
        readonly HashSet<NavigationPage> navigations = new HashSet<NavigationPage>();
        Page shown;

        public HeadlessPlatform(Application application)
        {
            this.application = application;
            application.NavigationProxy.Inner = this;
            application.PageAppearing += OnPageAppearing;
            application.PropertyChanged += OnApplicationPropertyChanged;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) => global::Android.App.AndroidDevice.ShowDialog(new global::Android.App.Dialog
            {
                Kind = "alert", Title = a.Title, Message = a.Message,
                Buttons = a.Accept != null ? new[] { a.Accept, a.Cancel } : new[] { a.Cancel },
                Answer = (i, text) => a.SetResult(a.Accept != null && i == 0),
                Dismiss = () => a.SetResult(false),
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Cancel }).Where(b => b != null).ToList();
                global::Android.App.AndroidDevice.ShowDialog(new global::Android.App.Dialog
                {
                    Kind = "actionsheet", Title = a.Title, Buttons = buttons,
                    Answer = (i, text) => a.SetResult(buttons[i]),
                    Dismiss = () => a.SetResult(a.Cancel),
                });
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) => global::Android.App.AndroidDevice.ShowDialog(new global::Android.App.Dialog
            {
                Kind = "prompt", Title = a.Title, Message = a.Message, Buttons = new[] { a.Accept, a.Cancel },
                PromptText = a.InitialValue, Placeholder = a.Placeholder,
                Answer = (i, text) => a.SetResult(i == 0 ? (text ?? a.InitialValue ?? "") : null),
                Dismiss = () => a.SetResult(null),
            }));
        }

        public void Detach()
        {
            application.PageAppearing -= OnPageAppearing;
            application.PropertyChanged -= OnApplicationPropertyChanged;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            if (application.NavigationProxy.Inner == this) application.NavigationProxy.Inner = null;
        }

        /// <summary>The back button goes to the top root page (top modal, else the main page).</summary>
        public bool SendBackButtonPressed() => Top?.SendBackButtonPressed() ?? false;

        Page Top => modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;

        /// <summary>Shows the main page on the next UI turn (as after a layout pass); modals pushed meanwhile stay on top.</summary>
        public void ShowMainPage()
        {
            var page = shown = application.MainPage;
            if (page != null)
                global::Android.App.AndroidDevice.RunOnUiThread(() => { if (shown == page) Show(page, modals.Count == 0); });
        }

        // A new main page replaces the old one and its modals (as Platform.SetPage does).
        void SwitchMainPage()
        {
            if (shown == application.MainPage) return;
            shown?.SendDisappearing();
            foreach (var modal in modals) modal.SendDisappearing();
            modals.Clear();
            ShowMainPage();
        }

        // A root page (main page or modal) goes on the screen: its elements get the platform (so they measure and
        // send their pending alerts), it is laid out at the screen size and appears.
        void Show(Page page, bool appear)
        {
            Enable(page);
            if (watched.Add(page))
                page.DescendantAdded += (s, e) => { Enable(e.Element); Render(e.Element); };
            Layout(page);
            if (appear) page.SendAppearing();
        }

        static void Enable(Element root)
        {
            foreach (var element in new[] { root }.Concat(root.Descendants()).OfType<VisualElement>())
                if (!element.IsPlatformEnabled) element.IsPlatformEnabled = true;
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Application.MainPage)) return;
            if (UiThread.IsCurrent) SwitchMainPage();
            else global::Android.App.AndroidDevice.RunOnUiThread(SwitchMainPage);
        }

        static void Layout(Page page)
        {
            var metrics = global::Android.Content.Res.Resources.Device.DisplayMetrics;
            page.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density));
        }

        // Pushes on a NavigationPage: the leaving page disappears and the new top page appears.
        void Watch(Page page)
        {
            if (!(page is NavigationPage navigation) || !navigations.Add(navigation)) return;
            navigation.Pushed += (s, e) => Switch(navigation, e.Page, navigation.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault());
            navigation.Popped += (s, e) => Switch(navigation, navigation.CurrentPage, e.Page);
            navigation.PoppedToRoot += (s, e) => Switch(navigation, navigation.CurrentPage, (e as PoppedToRootEventArgs)?.PoppedPages.LastOrDefault());
        }

        void Switch(NavigationPage navigation, Page appearing, Page leaving)
        {
            Element shownAncestor = navigation;
            while (shownAncestor != null && shownAncestor != Top) shownAncestor = shownAncestor.Parent;
            if (shownAncestor == null) return;
            leaving?.SendDisappearing();
            if (appearing != null)
            {
                Layout(navigation);
                appearing.SendAppearing();
            }
        }

        void OnPageAppearing(object sender, Page page)
        {
            Watch(page);
            Render(page);
        }

        void Render(Element root)
        {
            foreach (var element in new[] { root }.Concat(root.Descendants()).OfType<VisualElement>())
            {
                if (rendered.TryGetValue(element, out _)) continue;
                var handler = Registrar.Registered.GetHandlerType(element.GetType());
                if (handler == null || handler.IsAbstract || !typeof(IVisualElementRenderer).IsAssignableFrom(handler)) continue;
                var constructor = handler.GetConstructor(new[] { typeof(global::Android.Content.Context) });
                var renderer = (IVisualElementRenderer)(constructor != null ? constructor.Invoke(new object[] { Forms.Context }) : Activator.CreateInstance(handler));
                rendered.Add(element, renderer);
                global::Android.App.AndroidDevice.AddRenderer(renderer);
                renderer.SetElement(element);
            }
        }

        // INavigation: the modal stack (pushes/pops of pages go through NavigationPage, as on Android).
        public IReadOnlyList<Page> ModalStack => modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        public Task PushModalAsync(Page modal, bool animated)
        {
            Top?.SendDisappearing();
            modals.Add(modal);
            Show(modal, true);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var modal = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            modal.SendDisappearing();
            Top?.SendAppearing();
            return Task.FromResult(modal);
        }

        public void InsertPageBefore(Page page, Page before) => throw NotGlobal();
        public Task<Page> PopAsync() => throw NotGlobal();
        public Task<Page> PopAsync(bool animated) => throw NotGlobal();
        public Task PopToRootAsync() => throw NotGlobal();
        public Task PopToRootAsync(bool animated) => throw NotGlobal();
        public Task PushAsync(Page page) => throw NotGlobal();
        public Task PushAsync(Page page, bool animated) => throw NotGlobal();
        public void RemovePage(Page page) => throw NotGlobal();

        static Exception NotGlobal() => new InvalidOperationException("This navigation is not supported globally on Android, please use a NavigationPage.");
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Assembly appAssembly;
        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        internal static void StopTimers()
        {
            lock (timers)
            {
                foreach (var timer in timers) timer.Dispose();
                timers.Clear();
            }
        }

        public HeadlessPlatformServices(Assembly appAssembly) { this.appAssembly = appAssembly; }

        public bool IsInvokeRequired => !UiThread.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => global::Android.App.AndroidDevice.RunOnUiThread(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        /// <summary>The app's assembly and every assembly it references (transitively), loaded.</summary>
        public Assembly[] GetAssemblies()
        {
            var seen = new Dictionary<string, Assembly>();
            var queue = new Queue<Assembly>(new[] { appAssembly });
            while (queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                if (seen.ContainsKey(assembly.FullName)) continue;
                seen[assembly.FullName] = assembly;
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    if (seen.ContainsKey(name.FullName) || name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name == "netstandard" || name.Name == "mscorlib") continue;
                    try { queue.Enqueue(Assembly.Load(name)); } catch (FileNotFoundException) { }
                }
            }
            return seen.Values.Union(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)).ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>The sizes (in dp) of the Android backend.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new DeviceStorage();

        /// <summary>Opening a link on the phone: recorded as opened.</summary>
        public void OpenUriAction(Uri uri) => Stubs.Device.DeviceState.Open(uri.ToString());

        /// <summary>Runs the callback on the UI thread every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => global::Android.App.AndroidDevice.RunOnUiThread(() =>
            {
                lock (timers) if (!timers.Contains(timer)) return;
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else { lock (timers) timers.Remove(timer); timer.Dispose(); }
            }));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            var activity = global::Android.App.AndroidDevice.CurrentActivity;
            activity?.Finish();
        }

        /// <summary>No text measuring without a screen: a line of text about half an em per character wide.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Editor)?.Text;
            double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            var width = text == null ? 40 : Math.Max(1, text.Length) * fontSize * 0.5;
            var lines = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Ceiling(width / widthConstraint);
            var size = new Size(Math.Min(width, double.IsInfinity(widthConstraint) ? width : widthConstraint), text == null ? 40 : lines * fontSize * 1.3);
            return new SizeRequest(size, size);
        }
    }

    /// <summary>The files of the app on the device (DeviceState.DataDirectory/isolated).</summary>
    sealed class DeviceStorage : IIsolatedStorageFile
    {
        static string Root => Path.Combine(Stubs.Device.DeviceState.DataDirectory, "isolated");
        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics Metrics => global::Android.Content.Res.Resources.Device.DisplayMetrics;

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
        public override double ScalingFactor => Metrics.Density;
    }

    /// <summary>Animator duration scale off (as the developer setting): animations jump to their end; ticks still run on the UI thread.</summary>
    sealed class HeadlessTicker : Ticker
    {
        Timer timer;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => global::Android.App.AndroidDevice.RunOnUiThread(() => SendSignals(16)), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>Application.Properties, kept in a file of the device (DataContractSerializer, as on Android).</summary>
    sealed class PropertyStore : IDeserializer
    {
        static string File => Path.Combine(Stubs.Device.DeviceState.DataDirectory, "PropertyStore.forms");
        static readonly System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!System.IO.File.Exists(File))
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            using (var stream = System.IO.File.OpenRead(File))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Stubs.Device.DeviceState.DataDirectory);
            using (var stream = System.IO.File.Create(File))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
