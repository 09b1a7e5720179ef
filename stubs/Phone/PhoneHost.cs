// The phone stand-in: starts the real App as MainActivity would, shows the screen as text and
// plays a person's touches (tap, type, pick, back...). It does the host's part and no more.
using System;
using System.Collections;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Rg.Plugins.Popup.Services;
using SYLEMEX.Mobile;
using SYLEMEX.Mobile.Service.Interface;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class PhoneHost
    {
        private readonly object _gate = new object();
        private readonly List<object> _dialogs = new List<object>();
        private readonly List<string> _notices = new List<string>();
        private readonly List<Target> _targets = new List<Target>();
        private readonly Dictionary<(object, object), View> _itemViews = new Dictionary<(object, object), View>();
        private Page _shownPage;
        private Page _shownPopup;
        private PhoneMainThread _main;

        public App App { get; private set; }

        /// <summary>
        /// Sets Xamarin.Forms going on this machine, with the app's stored data in dataDirectory,
        /// then creates and starts the app on the phone's main thread as MainActivity does.
        /// </summary>
        public string Start(string dataDirectory)
        {
            Directory.CreateDirectory(dataDirectory);
            Environment.SetEnvironmentVariable("SYLEMEX_PHONE_DATA", dataDirectory);
            _main = new PhoneMainThread();
            Device.PlatformServices = new PhonePlatformServices(_main);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            DependencyService.RegisterSingleton<IFilesService>(new FilesService(Path.Combine(dataDirectory, "storage"), Notice));

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, args) => Dialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, args) => Dialog(args));
            MessagingCenter.Subscribe<object, string>(this, "Phone.Toast", (_, text) => Notice($"toast: {text}"));
            MessagingCenter.Subscribe<object, string>(this, "Phone.Sound", (_, text) => Notice($"sound: {text}"));

            _main.Invoke(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync(false).Wait();

                _ = Plugin.Media.CrossMedia.Current;
                App = new App();
                Application.SetCurrentApplication(App);
                // No renderer exists here, so the main page is marked platform-enabled by hand,
                // where on a device the platform does this when it shows the page.
                App.MainPage.IsPlatformEnabled = true;
                App.SendStart();
                return App;
            });
            return Settle(TimeSpan.FromMilliseconds(300));
        }

        public void Stop()
        {
            // The app's work still waiting on its main thread ends with it.
            _main?.Stop();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<object, string>(this, "Phone.Toast");
            MessagingCenter.Unsubscribe<object, string>(this, "Phone.Sound");
            // Closing the app dismisses any open alert or action sheet.
            lock (_gate)
            {
                _dialogs.ForEach(d => (d as AlertArguments)?.SetResult(false));
                _dialogs.ForEach(d => (d as ActionSheetArguments)?.SetResult(null));
                _dialogs.Clear();
            }
        }

        private void Dialog(object args)
        {
            lock (_gate)
                _dialogs.Add(args);
        }

        private void Notice(string text)
        {
            lock (_gate)
                _notices.Add(text);
        }

        /// <summary>
        /// Runs one command line on the phone's main thread, as a touch runs on a device, and
        /// returns the screen after it.
        /// </summary>
        public string Run(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string field = null, value = null;
            var equals = rest.IndexOf('=');
            if (equals >= 0)
            {
                field = rest.Substring(0, equals).Trim();
                value = rest.Substring(equals + 1).Trim();
            }

            switch (verb)
            {
                case "wait":
                    return Settle(TimeSpan.FromSeconds(1));
                case "flyout":
                    return _main.Invoke(Flyout);
            }

            var problem = _main.Invoke(() => Command(verb, rest, field, value));
            var screen = Settle(TimeSpan.FromMilliseconds(300));
            return problem == null ? screen : $"!! {problem}\n{screen}";
        }

        private string Command(string verb, string rest, string field, string value)
        {
            Screen();
            string problem = null;
            switch (verb)
            {
                case "show":
                case "":
                    break;
                case "tap":
                    problem = Tap(rest);
                    break;
                case "longpress":
                    problem = LongPress(rest);
                    break;
                case "type":
                    problem = Type(field, value);
                    break;
                case "pick":
                    problem = Pick(field, value);
                    break;
                case "check":
                    problem = Check(rest);
                    break;
                case "date":
                    problem = SetDate(field, value);
                    break;
                case "answer":
                    problem = Answer(rest);
                    break;
                case "back":
                    Back();
                    break;
                case "photo":
                    MessagingCenter.Send<object, string>(this, "Phone.Photo", rest);
                    break;
                case "scan":
                    MessagingCenter.Send<object, string>(this, "Phone.Scan", rest);
                    break;
                default:
                    problem = $"unknown command: {verb}";
                    break;
            }
            return problem;
        }

        private static int _requests;

        static PhoneHost()
        {
            // Requests the app has on the network count as pending work.
            System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new Observer<System.Diagnostics.DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key.EndsWith(".Start"))
                            Interlocked.Increment(ref _requests);
                        else if (e.Key.EndsWith(".Stop"))
                            Interlocked.Decrement(ref _requests);
                    }));
            }));
        }

        private sealed class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _next;

            public Observer(Action<T> next) => _next = next;

            public void OnNext(T value) => _next(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }

        /// <summary>
        /// Lets pending work finish: the screen is read on the main thread until nothing waits
        /// there, no async method begun there is still running, no request is out and the screen
        /// stays the same for quiet.
        /// </summary>
        public string Settle(TimeSpan quiet)
        {
            var watch = Stopwatch.StartNew();
            var last = Screen();
            var stableSince = watch.Elapsed;
            while (watch.Elapsed - stableSince < quiet && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
                var (now, queued, operations) = _main.Invoke(() => (Screen(), _main.Queued, _main.Operations));
                // Work waiting on an open alert or sheet waits for the person, not for time.
                var working = (operations > 0 || now.Contains("...busy")) && !now.Contains("\n** ");
                if (now != last || queued > 0 || Volatile.Read(ref _requests) > 0 || working)
                {
                    last = now;
                    stableSince = watch.Elapsed;
                }
            }

            lock (_gate)
            {
                var notices = _notices.ToList();
                _notices.Clear();
                return notices.Count == 0 ? last : last + string.Join("\n", notices) + "\n";
            }
        }

        private Shell Shell => App.MainPage as Shell;

        private Page CurrentPage()
        {
            var section = Shell?.CurrentItem?.CurrentItem;
            if (section == null)
                return App.MainPage;
            var top = section.Stack.LastOrDefault(p => p != null);
            if (top != null)
                return top;
            var content = section.CurrentItem as IShellContentController;
            return content?.GetOrCreateContent();
        }

        private Page TopPopup() => PopupNavigation.Instance.PopupStack.LastOrDefault();

        /// <summary>
        /// The screen as text, read on the main thread: an open alert, else the top popup, else
        /// the current page.
        /// </summary>
        public string Screen() => _main.Invoke(() =>
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return Read();
                }
                catch (Exception) when (attempt < 5)
                {
                    Thread.Sleep(20);
                }
            }
        });

        private string Read()
        {
            var page = CurrentPage();
            // Appearing and Disappearing are sent here only when the screen is next read and found
            // changed, not at the moment of navigation as a device's renderers send them.
            if (page != _shownPage)
            {
                _shownPage?.SendDisappearing();
                _shownPage = page;
                if (page != null)
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            }

            var popup = TopPopup();
            if (popup != _shownPopup)
            {
                _shownPopup?.SendDisappearing();
                _shownPopup = popup;
                if (popup != null)
                {
                    popup.IsPlatformEnabled = true;
                    popup.SendAppearing();
                }
            }

            var shown = popup ?? page;
            var text = new StringBuilder();
            var targets = new List<Target>();
            if (shown != null)
            {
                text.Append(popup != null ? "[popup] " : "# ").AppendLine(shown.Title ?? string.Empty);
                var toolbar = shown.ToolbarItems.Where(t => t.IsEnabled).ToList();
                if (toolbar.Count > 0)
                {
                    text.AppendLine("toolbar: " + string.Join(" ", toolbar.Select(t => $"({t.Text})")));
                    targets.AddRange(toolbar.Select(t => new Target(t.Text, t)));
                }
                if (shown is ContentPage contentPage && contentPage.Content != null)
                {
                    var lines = new List<Line>();
                    Render(contentPage.Content, lines);
                    foreach (var l in lines)
                    {
                        text.AppendLine(l.Text);
                        targets.AddRange(l.Targets);
                    }
                }
            }

            lock (_gate)
            {
                var dialog = _dialogs.FirstOrDefault();
                if (dialog is AlertArguments alert)
                    text.AppendLine($"** alert: {alert.Title} | {alert.Message} | " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));
                else if (dialog is ActionSheetArguments sheet)
                    text.AppendLine($"** sheet: {sheet.Title} | " + string.Join(" ", new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).Select(b => $"[{b}]")));
                _targets.Clear();
                _targets.AddRange(targets);
            }
            return text.ToString();
        }

        private class Target
        {
            public Target(string text, object element)
            {
                Text = text ?? string.Empty;
                Element = element;
            }

            public string Text { get; }
            public object Element { get; }
            public string Before { get; set; }
            public string After { get; set; }
        }

        private class Line
        {
            public string Text;
            public List<Target> Targets = new List<Target>();
        }

        private void Render(Element element, List<Line> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            if (IsRow(element))
            {
                var leaves = new List<Line>();
                RenderChildren(element, leaves);
                if (leaves.Count == 0)
                    return;
                var row = new Line { Text = string.Join(" | ", leaves.Select(l => l.Text)) };
                row.Targets.Add(new Target(row.Text, element));
                row.Targets.AddRange(leaves.SelectMany(l => l.Targets));
                lines.Add(row);
                return;
            }

            if (element is Grid grid && grid.Children.All(c => Leaf(c) != null || !c.IsVisible || c is Image))
            {
                foreach (var cells in grid.Children.Where(c => c.IsVisible).GroupBy(Grid.GetRow).OrderBy(g => g.Key))
                {
                    var leaves = new List<Line>();
                    foreach (var cell in cells.OrderBy(Grid.GetColumn))
                        Render(cell, leaves);
                    if (leaves.Count == 0)
                        continue;
                    var row = new Line { Text = string.Join(" ", leaves.Select(l => l.Text)) };
                    row.Targets.AddRange(leaves.SelectMany(l => l.Targets));
                    lines.Add(row);
                }
                LabelInputs(lines);
                return;
            }

            var leaf = Leaf(element);
            if (leaf != null)
            {
                var line = new Line { Text = leaf };
                line.Targets.Add(new Target(TargetText(element) ?? leaf, element));
                lines.Add(line);
                LabelInputs(lines);
                return;
            }

            RenderChildren(element, lines);
        }

        private void LabelInputs(List<Line> lines)
        {
            // An input is known by the label before it or after it.
            var all = lines.SelectMany(l => l.Targets).ToList();
            for (var i = 0; i < all.Count; i++)
            {
                if (!(all[i].Element is InputView || all[i].Element is Picker || all[i].Element is DatePicker || all[i].Element is CheckBox || all[i].Element is Switch))
                    continue;
                // A label on the input's own line ("<on> Add mode") names it before one on another line.
                var line = lines.First(l => l.Targets.Contains(all[i])).Targets;
                var near = line.Any(t => t.Element is Label) ? line : all;
                var at = near.IndexOf(all[i]);
                all[i].Before = RowLabel(all[i].Element as Element) ?? near.Take(at).LastOrDefault(t => t.Element is Label)?.Text;
                all[i].After = near.Skip(at + 1).FirstOrDefault(t => t.Element is Label)?.Text;
            }
        }

        // The worded label nearest to the left of the input in the same grid row, as a person sees it.
        private static string RowLabel(Element element)
        {
            for (; element?.Parent != null; element = element.Parent)
            {
                if (!(element.Parent is Grid grid) || !(element is View view))
                    continue;
                var label = grid.Children.OfType<Label>()
                    .Where(l => l.IsVisible && Grid.GetRow(l) == Grid.GetRow(view) && Grid.GetColumn(l) < Grid.GetColumn(view)
                        && (LabelText(l) ?? string.Empty).Any(char.IsLetterOrDigit))
                    .OrderByDescending(Grid.GetColumn).FirstOrDefault();
                if (label != null)
                    return LabelText(label);
            }
            return null;
        }

        private void RenderChildren(Element element, List<Line> lines)
        {
            switch (element)
            {
                case ListView listView:
                    foreach (Cell cell in listView.TemplatedItems)
                    {
                        if (cell is ViewCell viewCell && viewCell.View != null)
                        {
                            var leaves = new List<Line>();
                            Render(viewCell.View, leaves);
                            var row = new Line { Text = "- " + string.Join(" | ", leaves.Select(l => l.Text)) };
                            row.Targets.Add(new Target(row.Text.Substring(2), cell));
                            row.Targets.AddRange(leaves.SelectMany(l => l.Targets));
                            lines.Add(row);
                        }
                    }
                    return;
                case ItemsView itemsView:
                    // Every item gets its own view, kept per list and item and never recycled,
                    // whereas a device's CollectionView creates views only for the items in sight
                    // and reuses them.
                    foreach (var item in itemsView.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                    {
                        if (!_itemViews.TryGetValue((itemsView, item), out var view))
                        {
                            var template = itemsView.ItemTemplate is DataTemplateSelector selector
                                ? selector.SelectTemplate(item, itemsView)
                                : itemsView.ItemTemplate;
                            view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                            view.BindingContext = item;
                            view.Parent = itemsView;
                            _itemViews[(itemsView, item)] = view;
                        }
                        Render(view, lines);
                    }
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Render(child, lines);
        }

        private static bool IsRow(Element element)
        {
            if (!(element is View view) || view is Button || view is Label)
                return false;
            if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && !(view is Image))
                return true;
            return view is StackLayout stack && stack.Orientation == StackOrientation.Horizontal
                && stack.Children.All(c => !(c is Layout) || c is StackLayout);
        }

        private static string TargetText(Element element)
        {
            switch (element)
            {
                case Entry entry: return entry.Placeholder;
                case Editor editor: return editor.Placeholder;
                case Picker picker: return picker.Title;
                case Label label: return LabelText(label);
                default: return null;
            }
        }

        private static string LabelText(Label label)
        {
            return label.FormattedText != null
                ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                : label.Text;
        }

        private static string Leaf(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    return string.IsNullOrWhiteSpace(text) ? null : text.Replace("\n", " ");
                case Button button:
                    return button.IsEnabled ? $"({button.Text})" : $"({button.Text}, disabled)";
                case ImageButton imageButton:
                    return $"(img:{Source(imageButton.Source)})";
                case Entry entry:
                    return $"[{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]";
                case Editor editor:
                    return $"[{editor.Placeholder ?? "text"}: {editor.Text}]";
                case Picker picker:
                    var choice = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    return $"{{{picker.Title}: {choice}}}";
                case DatePicker datePicker:
                    return $"{{date: {datePicker.Date:yyyy-MM-dd}}}";
                case CheckBox checkBox:
                    return checkBox.IsChecked ? "[x]" : "[ ]";
                case Switch toggle:
                    return toggle.IsToggled ? "<on>" : "<off>";
                case RadioButton radio:
                    return (radio.IsChecked ? "(o) " : "( ) ") + radio.Content;
                case Image image:
                    return image.GestureRecognizers.Count > 0 || image.Source is UriImageSource ? $"(img:{Source(image.Source)})" : null;
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "...busy" : null;
                default:
                    return null;
            }
        }

        private static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                default: return source?.ToString();
            }
        }

        private List<Target> Targets()
        {
            lock (_gate)
                return _targets.ToList();
        }

        private Target Find(string text, Func<Target, bool> filter = null)
        {
            // "<text> @ <row>": the first <text> at or after the first target showing <row>.
            var at = text.LastIndexOf(" @ ", StringComparison.Ordinal);
            var row = at < 0 ? string.Empty : text.Substring(at + 3).Trim();
            text = at < 0 ? text : text.Substring(0, at).Trim();
            var targets = Targets().SkipWhile(t => t.Text.IndexOf(row, StringComparison.OrdinalIgnoreCase) < 0).Where(filter ?? (_ => true)).ToList();
            // "<text> #n" names the n-th of several elements showing the same text.
            var hash = text.LastIndexOf(" #", StringComparison.Ordinal);
            var n = 1;
            if (hash > 0 && int.TryParse(text.Substring(hash + 2), out n))
                text = text.Substring(0, hash);
            else
                n = 1;
            bool Same(string a) => string.Equals(a?.Trim(), text, StringComparison.OrdinalIgnoreCase);
            bool Has(string a) => a?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            // An input is known first by the label before it, then by the label after it.
            return targets.Where(t => Same(t.Text) || Same(t.Text.Trim('(', ')')) || Same(t.Before))
                .Concat(targets.Where(t => Same(t.After)))
                .Concat(targets.Where(t => new[] { t.Text, t.Before }.Any(Has)))
                .Concat(targets.Where(t => Has(t.After)))
                .Distinct().ElementAtOrDefault(n - 1);
        }

        private string Tap(string text)
        {
            var target = Find(text);
            if (target == null)
                return FlyoutTap(text) ? null : $"nothing shows '{text}'";

            switch (target.Element)
            {
                case Button button:
                    if (!button.IsEnabled)
                        return $"'{text}' is disabled";
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    // The click is sent even when the ImageButton's IsEnabled is false, unlike a
                    // device, which passes no touch to a disabled view.
                    imageButton.SendClicked();
                    return null;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return null;
                case Cell cell:
                    return Tap(cell);
                case RadioButton radio:
                    radio.IsChecked = true;
                    return null;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    return null;
            }

            for (var element = target.Element as Element; element != null; element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    // Each tap recognizer fires once, whatever its NumberOfTapsRequired, where a
                    // device waits for that many taps before it raises Tapped.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    return null;
                }
                if (element is Cell cell)
                    return Tap(cell);
                if (element.Parent is ItemsView itemsView && itemsView is SelectableItemsView selectable)
                {
                    selectable.SelectedItem = element.BindingContext;
                    return null;
                }
            }
            return $"'{text}' does not answer a tap";
        }

        private string Tap(Cell cell)
        {
            var list = (ListView)cell.Parent;
            list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
            return null;
        }

        private string LongPress(string text)
        {
            var target = Find(text);
            for (var element = target?.Element as Element; element != null; element = element.Parent)
            {
                var command = TouchEffect.GetLongPressCommand(element);
                if (command != null)
                {
                    // The command gets null rather than the element's LongPressCommandParameter,
                    // which TouchEffect on a device passes to it.
                    command.Execute(null);
                    return null;
                }
            }
            return $"nothing long-pressable shows '{text}'";
        }

        private string Type(string field, string value)
        {
            var target = Find(field ?? string.Empty, t => t.Element is InputView);
            if (target == null)
                return $"no field '{field}'";
            var input = (InputView)target.Element;
            ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            input.Text = value;
            ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            (input as Entry)?.SendCompleted();
            return null;
        }

        private string Pick(string field, string value)
        {
            var target = Find(field ?? string.Empty, t => t.Element is Picker);
            if (target == null)
                return $"no picker '{field}'";
            var picker = (Picker)target.Element;
            var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i?.Trim(), value, StringComparison.OrdinalIgnoreCase)));
            if (index < 0)
                return $"'{field}' has no '{value}': {string.Join(", ", picker.Items)}";
            picker.SelectedIndex = index;
            return null;
        }

        private string Check(string text)
        {
            var target = Find(text, t => t.Element is CheckBox || t.Element is Switch);
            switch (target?.Element)
            {
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                default:
                    return $"no check box '{text}'";
            }
        }

        private string SetDate(string field, string value)
        {
            var target = Find(field ?? string.Empty, t => t.Element is DatePicker) ?? Targets().FirstOrDefault(t => t.Element is DatePicker);
            if (target == null)
                return $"no date '{field}'";
            ((DatePicker)target.Element).Date = DateTime.ParseExact(value, "yyyy-MM-dd", null);
            return null;
        }

        private string Answer(string button)
        {
            object dialog;
            lock (_gate)
            {
                dialog = _dialogs.FirstOrDefault();
                if (dialog != null)
                    _dialogs.RemoveAt(0);
            }

            switch (dialog)
            {
                case AlertArguments alert:
                    // Any answer other than Accept's text, matched ignoring case, resolves the
                    // alert to false, even an answer that names no button, whereas a device offers
                    // only the buttons it shows.
                    alert.SetResult(string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase));
                    return null;
                case ActionSheetArguments sheet:
                    // The sheet resolves to the typed text as given, even text that is not among
                    // its buttons, where a device returns only the text of a button it shows.
                    sheet.SetResult(button);
                    return null;
                default:
                    return "no alert is open";
            }
        }

        private void Back()
        {
            // Back pops directly and never calls OnBackButtonPressed, which Android's back button
            // sends first to the popup or the page so that it can refuse; with nothing to pop,
            // nothing happens here, where Android would leave the app.
            if (TopPopup() != null)
            {
                PopupNavigation.Instance.PopAsync();
                return;
            }
            if (Shell.CurrentItem?.CurrentItem?.Stack.Count > 1)
                Shell.Navigation.PopAsync();
        }

        private IEnumerable<Element> FlyoutElements()
        {
            return ((IShellController)Shell).GenerateFlyoutGrouping().SelectMany(g => g);
        }

        private static string FlyoutTitle(Element element)
        {
            switch (element)
            {
                case BaseShellItem item: return item.Title;
                case MenuItem menu: return menu.Text;
                default: return null;
            }
        }

        // The flyout as a platform shows it: not where the current page, or else the element
        // nearest it (up to the shell), sets Shell.FlyoutBehavior to Disabled.
        private bool HasFlyout()
        {
            for (Element element = CurrentPage(); element != null; element = element.Parent)
            {
                if (element.IsSet(Shell.FlyoutBehaviorProperty) || element is Shell)
                    return Shell.GetFlyoutBehavior(element) != FlyoutBehavior.Disabled;
            }
            return true;
        }

        private string Flyout()
        {
            if (!HasFlyout())
                return "[no flyout]\n";
            var text = new StringBuilder("[flyout]\n");
            foreach (var element in FlyoutElements())
                text.AppendLine($"- {FlyoutTitle(element)}");
            var footer = ((IShellController)Shell).FlyoutFooter;
            if (footer != null)
            {
                var lines = new List<Line>();
                Render(footer, lines);
                foreach (var l in lines)
                    text.AppendLine(l.Text);
            }
            return text.ToString();
        }

        private bool FlyoutTap(string text)
        {
            var element = HasFlyout() ? FlyoutElements().FirstOrDefault(e => string.Equals(FlyoutTitle(e), text, StringComparison.OrdinalIgnoreCase)) : null;
            if (element == null)
                return false;
            ((IShellController)Shell).OnFlyoutItemSelected(element);
            return true;
        }
    }
}
