// Plain stand-in of an Android phone that runs the app, for machines without Android. It launches
// the head's MainLauncher activity and does what Android and Xamarin.Forms' Android renderers do:
// it creates and shows the Shell's current page (or the page pushed over it), sends Appearing,
// shows alerts, toasts and the flyout menu, takes the answers, and delivers SMS. Its folder keeps
// the device's stored values and address book. The screen is text: the phone prints what changes
// and takes the commands that Run reads; tests call the same members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Android.Emulator
{
    public sealed class Phone : IDisposable
    {
        private const string Commands = "commands: screen, type FIELD TEXT, tap TEXT, menu, answer BUTTON, pick NAME, sms TEXT, back, quit";

        private readonly TextWriter output;
        private readonly StringBuilder printed = new StringBuilder();
        private readonly MainThread mainThread;
        private readonly List<AlertArguments> alerts = new List<AlertArguments>();
        private int expectedUpTo;
        private List<Type> receivers = new List<Type>();
        private bool smsRetrieverStarted;
        private TaskCompletionSource<string> contactPicker;
        private IList<string> contactNames;
        private Application application;
        private Page shownPage;
        private bool flyoutShown;
        private List<string> shownLines = new List<string>();

        /// <param name="folder">Where the device keeps the app's stored values and its address book.</param>
        /// <param name="output">Where the phone prints what it shows.</param>
        public Phone(string folder, TextWriter output)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            this.output = output;
            mainThread = new MainThread(Refresh, Crash);
        }

        public static Phone Current { get; private set; }

        public string Folder { get; }

        public Activity Activity { get; private set; }

        /// <summary>
        /// The device's clipboard.
        /// </summary>
        public string Clipboard { get; set; }

        public bool IsOn { get; private set; } = true;

        /// <summary>
        /// Starts the MainLauncher activity of the app's assembly, as a new process.
        /// </summary>
        public void Launch(Assembly app)
        {
            Current = this;
            receivers = app.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(BroadcastReceiver)) && type.GetCustomAttribute<BroadcastReceiverAttribute>()?.Enabled == true)
                .ToList();
            Type launcher = app.GetTypes().First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            mainThread.Invoke(() =>
            {
                // A new process holds no subscriptions or routes of an earlier launch.
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                typeof(Routing).GetMethod("Clear", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                Activity = (Activity)Activator.CreateInstance(launcher);
                Activity.Create(null);
            });
        }

        /// <summary>
        /// Runs one typed command.
        /// </summary>
        public void Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "":
                    break;
                case "screen":
                    Print(Screen());
                    break;
                case "type":
                    string field = null;
                    mainThread.Invoke(() => field = Fields().Where(name => rest.StartsWith(name + " ", StringComparison.OrdinalIgnoreCase)).OrderByDescending(name => name.Length).FirstOrDefault());
                    if (field == null)
                    {
                        Print("no field to type in: " + rest);
                        break;
                    }
                    Type(field, rest.Substring(field.Length + 1));
                    break;
                case "tap":
                    Tap(rest);
                    break;
                case "menu":
                    Menu();
                    break;
                case "answer":
                    Answer(rest);
                    break;
                case "pick":
                    Pick(rest);
                    break;
                case "sms":
                    Sms(rest);
                    break;
                case "back":
                    Back();
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Print(Commands);
                    break;
            }
        }

        /// <summary>
        /// What the screen shows, a line an item.
        /// </summary>
        public string Screen()
        {
            string screen = string.Empty;
            mainThread.Invoke(() => screen = string.Join(Environment.NewLine, new[] { Title() }.Concat(ScreenLines())));
            return screen;
        }

        /// <summary>
        /// Types into an Entry, found by its placeholder, or an Editor, found by its x:Name.
        /// </summary>
        public void Type(string field, string text)
        {
            mainThread.Invoke(() =>
            {
                InputView input = Shown().OfType<Entry>().FirstOrDefault(entry => Matches(entry.Placeholder, field))
                    ?? Shown().OfType<Editor>().FirstOrDefault(editor => Matches(NameOf(editor), field)) as InputView;
                if (input == null)
                {
                    Print("no field " + field);
                }
                else if (input.IsReadOnly)
                {
                    Print(field + " is read-only");
                }
                else
                {
                    input.SetValueFromRenderer(InputView.TextProperty, text.Substring(0, Math.Min(text.Length, input.MaxLength)));
                }
            });
        }

        /// <summary>
        /// Taps a button, a label with a tap gesture, an image button (by file name or x:Name), a
        /// check box (by the label beside it), a list item, a tab or an item of the open menu.
        /// </summary>
        public void Tap(string text)
        {
            mainThread.Invoke(() =>
            {
                Action tap = FindTap(text);
                if (tap == null)
                {
                    Print("nothing to tap: " + text);
                }
                else
                {
                    tap();
                }
            });
        }

        /// <summary>
        /// Opens the flyout menu.
        /// </summary>
        public void Menu()
        {
            mainThread.Invoke(() =>
            {
                if (!(application?.MainPage is Shell shell) || shownPage == null || FlyoutBehaviorOf(shownPage) != FlyoutBehavior.Flyout)
                {
                    Print("no menu here");
                    return;
                }
                shell.FlyoutIsPresented = true;
            });
        }

        /// <summary>
        /// Answers the open alert with one of its buttons.
        /// </summary>
        public void Answer(string button)
        {
            mainThread.Invoke(() =>
            {
                AlertArguments alert = alerts.FirstOrDefault(open => Matches(open.Accept, button) || Matches(open.Cancel, button));
                if (alert == null)
                {
                    Print("no alert with the button " + button);
                    return;
                }
                alerts.Remove(alert);
                alert.SetResult(Matches(alert.Accept, button));
            });
        }

        /// <summary>
        /// Picks a contact by name in the open contact picker.
        /// </summary>
        public void Pick(string name)
        {
            mainThread.Invoke(() =>
            {
                string contact = contactNames?.FirstOrDefault(known => Matches(known, name));
                if (contactPicker == null || contact == null)
                {
                    Print(contactPicker == null ? "no contact picker is open" : "no contact named " + name);
                    return;
                }
                TaskCompletionSource<string> picker = contactPicker;
                contactPicker = null;
                picker.SetResult(contact);
            });
        }

        /// <summary>
        /// An SMS arrives. Once the app has started the SMS retriever, the next SMS is handed to the
        /// app's receivers of SmsRetriever.SmsRetrievedAction.
        /// </summary>
        public void Sms(string text)
        {
            mainThread.Invoke(() =>
            {
                Print("sms received: " + text);
                if (!smsRetrieverStarted)
                {
                    return;
                }
                smsRetrieverStarted = false;
                var intent = new Intent(Gms.Auth.Api.Phone.SmsRetriever.SmsRetrievedAction);
                intent.Extras.PutString(Gms.Auth.Api.Phone.SmsRetriever.ExtraSmsMessage, text);
                foreach (Type receiver in receivers.Where(type => type.GetCustomAttributes<IntentFilterAttribute>().Any(filter => filter.Actions.Contains(intent.Action))))
                {
                    ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(Activity, intent);
                }
            });
        }

        /// <summary>
        /// The back button: closes the contact picker or the menu, else goes back in the app.
        /// </summary>
        public void Back()
        {
            mainThread.Invoke(() =>
            {
                if (contactPicker != null)
                {
                    contactPicker.SetResult(null);
                    contactPicker = null;
                }
                else if (application.MainPage is Shell shell && shell.FlyoutIsPresented)
                {
                    shell.FlyoutIsPresented = false;
                }
                else if (!application.MainPage.SendBackButtonPressed())
                {
                    Print("the app went to the background");
                }
            });
        }

        /// <summary>
        /// Lets time pass at once: the timers that fall due run.
        /// </summary>
        public void Elapse(TimeSpan time)
        {
            mainThread.Skip(time);
        }

        /// <summary>
        /// Waits until the phone prints the text, after what an earlier call found; returns what
        /// was printed up to it.
        /// </summary>
        public string Expect(string text, int seconds = 10)
        {
            lock (printed)
            {
                DateTime until = DateTime.UtcNow.AddSeconds(seconds);
                int found;
                while ((found = printed.ToString().IndexOf(text, expectedUpTo, StringComparison.Ordinal)) < 0)
                {
                    TimeSpan left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(printed, left))
                    {
                        throw new TimeoutException($"The phone did not show \"{text}\". It printed:{Environment.NewLine}{printed.ToString(expectedUpTo, printed.Length - expectedUpTo)}");
                    }
                }
                string shown = printed.ToString(expectedUpTo, found + text.Length - expectedUpTo);
                expectedUpTo = found + text.Length;
                return shown;
            }
        }

        public void Quit()
        {
            if (IsOn)
            {
                IsOn = false;
                mainThread.Stop();
            }
        }

        public void Dispose()
        {
            Quit();
        }

        public void Print(string text)
        {
            lock (printed)
            {
                printed.AppendLine(text);
                output.WriteLine(text);
                Monitor.PulseAll(printed);
            }
        }

        internal void InitForms()
        {
            Device.PlatformServices = new PlatformServices(mainThread);
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        internal void LoadApplication(Application app)
        {
            application = app;
            Application.SetCurrentApplication(app);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, alert) =>
            {
                alerts.Add(alert);
                string buttons = string.Concat(new[] { alert.Accept, alert.Cancel }.Where(button => button != null).Select(button => $" [{button}]"));
                Print($"alert: {(string.IsNullOrEmpty(alert.Title) ? string.Empty : alert.Title + ": ")}{alert.Message}{buttons}");
            });
            MessagingCenter.Subscribe<VisualElement, string>(this, VisualElementExtensions.ToastSignalName, (sender, message) => Print("toast: " + message));
            app.MainPage.IsPlatformEnabled = true;
            app.SendStart();
            app.MainPage.SendAppearing();
        }

        internal void StartSmsRetriever()
        {
            smsRetrieverStarted = true;
        }

        /// <summary>
        /// The contact picker, open until a contact is picked (its name) or Back is pressed (null).
        /// </summary>
        public Task<string> PickContactAsync(IList<string> names)
        {
            contactNames = names;
            contactPicker = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            Print("contact picker: " + string.Join(", ", names));
            return contactPicker.Task;
        }

        private void Crash(Exception exception)
        {
            Print("the app crashed: " + exception);
            Quit();
        }

        /// <summary>
        /// After each piece of main-thread work, shows what the app now shows, as the renderers
        /// would: a new page is created, printed whole, enabled and sent Appearing; so is the menu
        /// when it opens or closes; otherwise the lines that changed are printed.
        /// </summary>
        private void Refresh()
        {
            if (application == null)
            {
                return;
            }
            Page page;
            while ((page = ShownPage()) != shownPage)
            {
                shownPage?.SendDisappearing();
                shownPage = page;
                flyoutShown = DrawerOpen();
                ShowWhole();
                if (page != null)
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            }
            if (DrawerOpen() != flyoutShown)
            {
                flyoutShown = !flyoutShown;
                ShowWhole();
                return;
            }
            List<string> lines = ScreenLines();
            var before = new List<string>(shownLines);
            foreach (string line in lines.Where(line => !before.Remove(line)))
            {
                Print(line);
            }
            shownLines = lines;
        }

        /// <summary>
        /// Whether the flyout menu is open; it closes where the shown page has no menu.
        /// </summary>
        private bool DrawerOpen()
        {
            if (!(application.MainPage is Shell shell) || !shell.FlyoutIsPresented)
            {
                return false;
            }
            if (FlyoutBehaviorOf(shownPage) == FlyoutBehavior.Flyout)
            {
                return true;
            }
            shell.SetValueFromRenderer(Shell.FlyoutIsPresentedProperty, false);
            return false;
        }

        private void ShowWhole()
        {
            shownLines = ScreenLines();
            Print(Title());
            shownLines.ForEach(Print);
        }

        private string Title()
        {
            return flyoutShown ? "== menu ==" : $"== {shownPage?.GetType().Name} ==";
        }

        /// <summary>
        /// The page that the renderers show: the Shell's current content, created from its
        /// template when first shown, or the page pushed over it.
        /// </summary>
        private Page ShownPage()
        {
            if (!(application.MainPage is Shell shell))
            {
                return application.MainPage;
            }
            ShellSection section = shell.CurrentItem?.CurrentItem;
            if (section?.CurrentItem == null)
            {
                return null;
            }
            ((IShellContentController)section.CurrentItem).GetOrCreateContent();
            return ((IShellSectionController)section).PresentedPage;
        }

        /// <summary>
        /// The visible elements of the open menu, or of the shown page.
        /// </summary>
        private IEnumerable<Element> Shown()
        {
            if (flyoutShown)
            {
                return Visible((Element)((Shell)application.MainPage).FlyoutHeader);
            }
            return shownPage == null ? Enumerable.Empty<Element>() : Visible(shownPage);
        }

        private static IEnumerable<Element> Visible(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (Element child in ((IElementController)element).LogicalChildren.SelectMany(Visible))
            {
                yield return child;
            }
        }

        private List<string> ScreenLines()
        {
            var lines = new List<string>();
            foreach (Element element in Shown())
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrWhiteSpace(label.Text):
                        lines.Add((label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? "link: " : "label: ") + label.Text.Trim());
                        break;
                    case Entry entry:
                        lines.Add($"entry {entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}");
                        break;
                    case Editor editor:
                        lines.Add($"editor {NameOf(editor)}: {editor.Text}");
                        break;
                    case Button button:
                        lines.Add("button: " + button.Text + (button.IsEnabled ? string.Empty : " (disabled)"));
                        break;
                    case ImageButton imageButton:
                        string name = NameOf(imageButton);
                        lines.Add("image button: " + FileOf(imageButton) + (name == null ? string.Empty : $" ({name})"));
                        break;
                    case CheckBox checkBox:
                        lines.Add($"checkbox: [{(checkBox.IsChecked ? "x" : " ")}] {LabelBeside(checkBox)}");
                        break;
                    case ListView list:
                        lines.AddRange(Items(list).Select(item => "item: " + item.Text));
                        break;
                }
            }
            if (flyoutShown)
            {
                lines.AddRange(FlyoutItems().Select(item => "menu: " + item.Text));
            }
            else
            {
                lines.AddRange(Tabs().Select(tab => "tab: " + tab.Title + (tab.IsCurrent ? " (shown)" : string.Empty)));
            }
            return lines;
        }

        private Action FindTap(string text)
        {
            if (flyoutShown)
            {
                var shell = (Shell)application.MainPage;
                Element item = FlyoutItems().FirstOrDefault(menuItem => Matches(menuItem.Text, text)).Element;
                if (item != null)
                {
                    return () => ((IShellController)shell).OnFlyoutItemSelected(item);
                }
            }
            foreach (Element element in Shown())
            {
                switch (element)
                {
                    case Button button when Matches(button.Text, text):
                        return button.IsEnabled ? (Action)button.SendClicked : () => Print(text + " is disabled");
                    case Label label when Matches(label.Text, text) && label.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        return () => label.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(gesture => gesture.SendTapped(label));
                    case ImageButton imageButton when Matches(FileOf(imageButton), text) || Matches(NameOf(imageButton), text):
                        return imageButton.SendClicked;
                    case CheckBox checkBox when Matches(LabelBeside(checkBox), text):
                        return () => checkBox.SetValueFromRenderer(CheckBox.IsCheckedProperty, !checkBox.IsChecked);
                    case ListView list:
                        var item = Items(list).FirstOrDefault(shown => Matches(shown.Text, text));
                        if (item.Cell != null)
                        {
                            return () => list.NotifyRowTapped(item.Index, item.Cell);
                        }
                        break;
                }
            }
            return Tabs().Where(tab => Matches(tab.Title, text)).Select(tab => tab.Select).FirstOrDefault();
        }

        private IEnumerable<string> Fields()
        {
            return Shown().OfType<Entry>().Select(entry => entry.Placeholder)
                .Concat(Shown().OfType<Editor>().Select(NameOf))
                .Where(name => !string.IsNullOrEmpty(name));
        }

        /// <summary>
        /// The items of the open menu, as the Shell's flyout lists them.
        /// </summary>
        private IEnumerable<(string Text, Element Element)> FlyoutItems()
        {
            return ((IShellController)application.MainPage).GenerateFlyoutGrouping()
                .SelectMany(group => group)
                .Select(item => (Text: item is MenuItem menuItem ? menuItem.Text : ((BaseShellItem)item).Title, Element: item))
                .Where(item => !string.IsNullOrEmpty(item.Text));
        }

        /// <summary>
        /// The top tabs shown with the Shell's current page: the contents of its section, where
        /// there are several.
        /// </summary>
        private IEnumerable<(string Title, bool IsCurrent, Action Select)> Tabs()
        {
            if (!(application?.MainPage is Shell shell) || shell.CurrentItem == null || shownPage != ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).Page)
            {
                yield break;
            }
            ShellSection current = shell.CurrentItem.CurrentItem;
            if (current.Items.Count > 1)
            {
                foreach (ShellContent content in current.Items)
                {
                    yield return (content.Title, content == current.CurrentItem, () => current.CurrentItem = content);
                }
            }
        }

        private static IEnumerable<(string Text, int Index, Cell Cell)> Items(ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int index = 0; index < cells.Count; index++)
            {
                Cell cell = cells[index];
                string text = string.Join(" ", Visible((cell as ViewCell)?.View).OfType<Label>().Select(label => label.Text));
                yield return (text, index, cell);
            }
        }

        private static FlyoutBehavior FlyoutBehaviorOf(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element.IsSet(Shell.FlyoutBehaviorProperty))
                {
                    return Shell.GetFlyoutBehavior(element);
                }
            }
            return FlyoutBehavior.Flyout;
        }

        /// <summary>
        /// The x:Name of an element of the shown page, from the page's generated fields.
        /// </summary>
        private string NameOf(Element element)
        {
            return shownPage?.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(field => field.GetValue(shownPage) == element)?.Name;
        }

        private static string FileOf(ImageButton imageButton)
        {
            return (imageButton.Source as FileImageSource)?.File;
        }

        private static string LabelBeside(View view)
        {
            var siblings = ((IElementController)view.Parent).LogicalChildren;
            return siblings.Skip(siblings.IndexOf(view) + 1).OfType<Label>().FirstOrDefault()?.Text;
        }

        private static bool Matches(string shown, string text)
        {
            return shown != null && string.Equals(shown.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
