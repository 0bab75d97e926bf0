// Stand-in for the phone's screen and touch: starts the app on the stand-in platform and carries out the
// terminal commands (screen, tap, type, select, date, time, back, answer, wait, link, quit).
// The host program and the tests drive the app through this one class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValleRo.Host
{
    public class AppDriver
    {
        readonly MainThread main = new MainThread();
        readonly List<string> output = new List<string>();
        readonly List<object> dialogs = new List<object>();
        Page shown;
        static int started;

        public App App { get; private set; }
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(300);
        public TimeSpan Max { get; set; } = TimeSpan.FromSeconds(30);
        public bool Quit { get; private set; }

        /// <summary>Sets the platform up, points the app at the server and starts it; returns what it printed.</summary>
        public string Start(string server = null)
        {
            server = server ?? Environment.GetEnvironmentVariable("VALLERO_SERVER") ?? "http://127.0.0.1:5080";
            main.Thread = Thread.CurrentThread;
            main.OnError = e => Print("ERROR " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            SynchronizationContext.SetSynchronizationContext(main);
            Platform.Init(main, new PlatformServices(main) { Print = Print });
            Addresses.PointAt(server);
            App.ScreenWidth = 360;
            App.ScreenHeight = 640;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
            {
                dialogs.Add(a);
                Print("ALERT " + a.Title + ": " + a.Message + " [" + string.Join(", ", new[] { a.Accept, a.Cancel }.Where(b => b != null)) + "]");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
            {
                dialogs.Add(a);
                var buttons = new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Cancel }).Where(b => b != null);
                Print("SHEET " + a.Title + " [" + string.Join(", ", buttons) + "]");
            });
            main.Invoke(() =>
            {
                App = new App();
                App.NavigationProxy.Inner = new PhoneNavigation();
                // As a phone's platform does, a new main page starts with no modal pages over it.
                App.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) while (App.NavigationProxy.ModalStack.Count > 0) App.NavigationProxy.PopModalAsync(false); };
                App.SendStart();
            });
            // The first start in a process also waits out the loading of the code it runs.
            return Settle(started++ == 0 ? TimeSpan.FromSeconds(3) : (TimeSpan?)null);
        }

        public void Stop()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
        }

        void Print(string line)
        {
            lock (output) output.Add(line);
        }

        string Settle(TimeSpan? quiet = null)
        {
            var until = DateTime.UtcNow + (quiet ?? Quiet);
            do
            {
                main.Pump(quiet ?? Quiet, Max);
            }
            while (CheckPages() || DateTime.UtcNow < until);
            lock (output)
            {
                var text = string.Join("\n", output);
                output.Clear();
                return text;
            }
        }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public string Run(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            var verb = line.Split(' ')[0].ToLowerInvariant();
            var rest = line.Substring(verb.Length).Trim();
            try
            {
                switch (verb)
                {
                    case "screen": Print(Screen()); return Settle();
                    case "tap": main.Invoke(() => Tap(rest)); break;
                    case "type": { var (name, text) = Split(rest); main.Invoke(() => TypeText(name, text)); break; }
                    case "select": { var (name, row) = Split(rest); main.Invoke(() => Select(name, int.Parse(row))); break; }
                    case "date": { var (name, d) = Split(rest); main.Invoke(() => Find<DatePicker>(name).Date = DateTime.ParseExact(d, "yyyy-MM-dd", CultureInfo.InvariantCulture)); break; }
                    case "time": { var (name, t) = Split(rest); main.Invoke(() => Find<TimePicker>(name).Time = TimeSpan.ParseExact(t, "hh\\:mm", CultureInfo.InvariantCulture)); break; }
                    case "back": main.Invoke(Back); break;
                    case "answer": main.Invoke(() => Answer(rest)); break;
                    case "link": main.Invoke(() => App.SendOnAppLinkRequestReceived(new Uri(rest))); break;
                    case "wait": return Settle(TimeSpan.FromSeconds(rest.Length > 0 ? double.Parse(rest, CultureInfo.InvariantCulture) : 1));
                    case "quit": Quit = true; return "";
                    default: Print("unknown command: " + verb); break;
                }
            }
            catch (Exception e)
            {
                Print("ERROR " + e.Message);
            }
            return Settle();
        }

        /// <summary>The target and the rest; a target with spaces (a placeholder, a text) is written in quotes.</summary>
        static (string, string) Split(string rest)
        {
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                if (end > 0) return (rest.Substring(1, end - 1), rest.Substring(end + 1).Trim());
            }
            var i = rest.IndexOf(' ');
            return i < 0 ? (rest, "") : (rest.Substring(0, i), rest.Substring(i + 1));
        }

        // ---- pages -------------------------------------------------------------------------------------

        /// <summary>The page the user sees: the top modal page, else the app's page, through navigation containers.</summary>
        public Page TopPage
        {
            get
            {
                if (App?.MainPage == null) return null;
                var modals = App.MainPage.Navigation.ModalStack;
                var page = modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
                return Inner(page);
            }
        }

        static Page Inner(Page page)
        {
            while (true)
            {
                if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                else return page;
            }
        }

        /// <summary>What the platform does when another page comes to the top: Disappearing, then Appearing.</summary>
        bool CheckPages()
        {
            var top = TopPage;
            if (top == null || top == shown) return false;
            var old = shown;
            shown = top;
            main.Invoke(() =>
            {
                old?.SendDisappearing();
                for (Element e = top; e != null; e = e.Parent)
                    if (e is Page p) p.IsPlatformEnabled = true;
                foreach (var modal in App.MainPage.Navigation.ModalStack) modal.IsPlatformEnabled = true;
                top.SendAppearing();
            });
            return true;
        }

        // ---- screen ------------------------------------------------------------------------------------

        Dictionary<object, string> names = new Dictionary<object, string>();

        static readonly FieldInfo namesField = typeof(NameScope).GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance);

        void Names(Element e)
        {
            if (NameScope.GetNameScope(e) is NameScope scope && namesField?.GetValue(scope) is Dictionary<object, string> values)
                foreach (var kv in values) names[kv.Key] = kv.Value;
        }

        /// <summary>The top page's class, then each visible element in order.</summary>
        public string Screen()
        {
            var page = TopPage;
            if (page == null) return "(no page)";
            names = new Dictionary<object, string>();
            var lines = new List<string> { "== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " (" + page.Title + ")") };
            Walk(page, lines);
            return string.Join("\n", lines);
        }

        void Walk(Element e, List<string> lines)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            Names(e);
            names.TryGetValue(e, out var name);
            var label = (name != null ? name + " " : "") + e.GetType().Name;
            var text = Text(e);
            if (text != null)
            {
                if (text.Length > 0 || name != null) lines.Add(label + (text.Length > 0 ? ": " + text : ""));
                return;
            }
            if (e is ListView list)
            {
                lines.Add(label);
                var cells = Cells(list);
                for (int i = 0; i < cells.Count; i++)
                {
                    lines.Add("  " + (i + 1) + ". " + RowText(cells[i]));
                    // Every listed cell is sent Appearing each time the screen is printed, so the
                    // ListView's ItemAppearing fires for all rows, including rows already
                    // reported, unlike a phone, where it fires as rows scroll into view.
                    list.SendCellAppearing(cells[i]);
                }
                return;
            }
            var items = ItemsOf(e);
            if (items != null)
            {
                lines.Add(label);
                int n = 0;
                foreach (var v in items) lines.Add("  " + (++n) + ". " + RowText(v));
                return;
            }
            if (name != null && e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                lines.Add(label + " (tap)");
            foreach (var child in Children(e)) Walk(child, lines);
        }

        static IEnumerable<Element> Children(Element e)
        {
            if (e is ListView) return Enumerable.Empty<Element>();
            return ((IElementController)e).LogicalChildren;
        }

        /// <summary>The text or value of a leaf element; null for containers.</summary>
        static string Text(Element e)
        {
            switch (e)
            {
                case Label l: return l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text ?? "";
                case Button b: return b.Text ?? "";
                case Entry en: return !string.IsNullOrEmpty(en.Text) ? (en.IsPassword ? new string('*', en.Text.Length) : en.Text) : "(" + en.Placeholder + ")";
                case Editor ed: return !string.IsNullOrEmpty(ed.Text) ? ed.Text : "(" + ed.Placeholder + ")";
                case DatePicker dp: return dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case TimePicker tp: return tp.Time.ToString("hh\\:mm", CultureInfo.InvariantCulture);
                case ActivityIndicator ai: return ai.IsRunning ? "busy" : "";
                case WebView wv: return wv.Source is UrlWebViewSource u ? u.Url : "";
                case Image img: return img.Source is FileImageSource f ? f.File : img.Source is UriImageSource ui ? ui.Uri?.ToString() ?? "" : "";
                default: return null;
            }
        }

        static List<Cell> Cells(ListView list)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var cells = new List<Cell>();
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                    foreach (Cell c in templated.GetGroup(g)) cells.Add(c);
            }
            else
                for (int i = 0; i < templated.Count; i++) cells.Add(templated[i]);
            return cells;
        }

        /// <summary>The views of a plug-in list control (a FlowListView, a carousel): one per item, from its template.</summary>
        static List<Element> ItemsOf(Element e)
        {
            var type = e.GetType();
            var source = (type.GetProperty("FlowItemsSource") ?? (type.Name == "CarouselViewControl" ? type.GetProperty("ItemsSource") : null))?.GetValue(e) as IEnumerable;
            if (source == null) return type.GetProperty("FlowItemsSource") != null || type.Name == "CarouselViewControl" ? new List<Element>() : null;
            var template = (type.GetProperty("FlowColumnTemplate") ?? type.GetProperty("ItemTemplate"))?.GetValue(e) as DataTemplate;
            var views = new List<Element>();
            foreach (var item in source)
            {
                var t = template is DataTemplateSelector s ? s.SelectTemplate(item, e) : template;
                var content = t?.CreateContent() as Element;
                if (content is ViewCell vc) content = vc.View;
                if (content == null) { content = new Label { Text = item?.ToString() }; }
                content.BindingContext = item;
                content.Parent = e;
                views.Add(content);
            }
            rowViews[e] = views;
            return views;
        }

        static readonly Dictionary<Element, List<Element>> rowViews = new Dictionary<Element, List<Element>>();

        static string RowText(Element row)
        {
            if (row is TextCell tc) return tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " | " + tc.Detail);
            var root = row is ViewCell vc ? vc.View : row;
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e == null || e is VisualElement v && !v.IsVisible) return;
                var t = Text(e);
                if (t != null) { if (t.Length > 0 && !(e is Image)) texts.Add(t); return; }
                foreach (var c in Children(e)) Collect(c);
            }
            Collect(root);
            return string.Join(" | ", texts);
        }

        // ---- finding -----------------------------------------------------------------------------------

        /// <summary>Every visible element of the top page, list rows included, in screen order.</summary>
        List<Element> Visible()
        {
            var found = new List<Element>();
            names = new Dictionary<object, string>();
            void Add(Element e)
            {
                if (e == null || e is VisualElement v && !v.IsVisible) return;
                Names(e);
                found.Add(e);
                if (e is ListView list) { foreach (var c in Cells(list)) Add(c is ViewCell vc ? vc.View : c); return; }
                if (rowViews.TryGetValue(e, out var rows) || (rows = ItemsOf(e)) != null) { foreach (var r in rows) Add(r); return; }
                foreach (var c in Children(e)) Add(c);
            }
            var page = TopPage;
            Add(page);
            return found;
        }

        Element FindElement(string nameOrText, Func<Element, bool> kind = null)
        {
            var all = Visible().Where(kind ?? (e => true)).ToList();
            var byName = all.FirstOrDefault(e => names.TryGetValue(e, out var n) && n == nameOrText);
            if (byName != null) return byName;
            var wanted = nameOrText.Trim().Trim('"');
            return all.FirstOrDefault(e => string.Equals(Text(e)?.Trim(), wanted, StringComparison.OrdinalIgnoreCase)
                    || e is Entry entry && entry.Placeholder == wanted || e is Editor editor && editor.Placeholder == wanted)
                ?? all.FirstOrDefault(e => (Text(e) ?? "").IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new InvalidOperationException("nothing named or showing '" + nameOrText + "'");
        }

        T Find<T>(string name) where T : Element => FindElement(name, e => e is T) as T ?? throw new InvalidOperationException(name + " is not a " + typeof(T).Name);

        // ---- actions -----------------------------------------------------------------------------------

        static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

        void Tap(string target)
        {
            var e = FindElement(target);
            if (e is Button b) { ((IButtonController)b).SendClicked(); return; }
            if (e is Label l && l.FormattedText != null)
                foreach (var span in l.FormattedText.Spans)
                    foreach (var g in span.GestureRecognizers.OfType<TapGestureRecognizer>()) { sendTapped.Invoke(g, new object[] { l }); return; }
            for (var x = e; x != null; x = x.Parent)
            {
                if (x is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    // The recognizer fires on a single tap whatever its NumberOfTapsRequired,
                    // unlike a phone, where a recognizer asking for two taps waits for both; only
                    // the view's first tap recognizer is used.
                    sendTapped.Invoke(tap, new object[] { v });
                    return;
                }
                if (x.Parent is Grid grid && x is View under && Covering(grid, under) is Button over)
                {
                    ((IButtonController)over).SendClicked();
                    return;
                }
                if (x is Cell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(Cells(list).IndexOf(cell), cell);
                    return;
                }
                if (x.Parent != null && rowViews.TryGetValue(x.Parent, out var rows) && rows.Contains(x))
                {
                    SelectItem(x.Parent, rows.IndexOf(x));
                    return;
                }
            }
            throw new InvalidOperationException("'" + target + "' can't be tapped");
        }

        /// <summary>A later, visible, transparent Button in the same Grid cell lies over the view (a card's overlay): a touch there is the button's.</summary>
        static Button Covering(Grid grid, View view) => grid.Children.Skip(grid.Children.IndexOf(view) + 1).OfType<Button>()
            .FirstOrDefault(b => b.IsVisible && b.BackgroundColor == Color.Transparent && Grid.GetRow(b) == Grid.GetRow(view) && Grid.GetColumn(b) == Grid.GetColumn(view));

        void TypeText(string name, string text)
        {
            switch (FindElement(name, e => e is InputView))
            {
                // The whole text is set in one step, so TextChanged fires once and Focused,
                // Unfocused and Completed are not raised, whereas typing on a phone focuses the
                // field and changes the text key by key.
                case InputView input: input.Text = text; break;
                default: throw new InvalidOperationException(name + " takes no text");
            }
        }

        void Select(string name, int row)
        {
            var e = FindElement(name);
            switch (e)
            {
                case ListView list:
                    var cells = Cells(list);
                    // Rows up to the chosen one are sent Appearing first, in place of the
                    // scrolling a phone would need to reach that row.
                    for (int i = 0; i < row && i < cells.Count; i++) list.SendCellAppearing(cells[i]);
                    list.NotifyRowTapped(row - 1, cells[row - 1]);
                    break;
                default: SelectItem(e, row - 1); break;
            }
        }

        /// <summary>Picks an item of a plug-in list control: its tap event, or its position for a carousel.</summary>
        static void SelectItem(Element e, int index)
        {
            var type = e.GetType();
            var source = ((type.GetProperty("FlowItemsSource") ?? type.GetProperty("ItemsSource"))?.GetValue(e) as IEnumerable)?.Cast<object>().ToList();
            if (source == null || index < 0 || index >= source.Count) throw new InvalidOperationException("no row " + (index + 1));
            var position = type.GetProperty("Position");
            if (position != null) { position.SetValue(e, index); return; }
            var tapped = type.GetMethod("OnFlowItemTapped", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?? throw new InvalidOperationException(type.Name + " can't be selected");
            tapped.Invoke(e, new[] { source[index] });
        }

        void Back()
        {
            var modals = App.MainPage.Navigation.ModalStack;
            var root = modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
            if (root.SendBackButtonPressed()) return;
            if (modals.Count > 0) root.Navigation.PopModalAsync();
            else { Print("(the app closes)"); Quit = true; }
        }

        void Answer(string button)
        {
            if (dialogs.Count == 0) throw new InvalidOperationException("no alert is showing");
            // As on a phone, the dialog on top (the last one shown) takes the answer.
            var d = dialogs[dialogs.Count - 1];
            dialogs.RemoveAt(dialogs.Count - 1);
            // Any answer other than the Accept text, including a word matching no button, counts
            // as Cancel, and an alert without Accept always gives false, while a phone offers only
            // the shown buttons; an action sheet takes the typed text as its result even when no
            // button carries it.
            if (d is AlertArguments alert) alert.SetResult(alert.Accept != null && string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase));
            else if (d is ActionSheetArguments sheet) sheet.SetResult(button);
        }

        /// <summary>The alerts and action sheets waiting for an answer.</summary>
        public int OpenDialogs => dialogs.Count;
    }
}
