/*
 * A window for listing, adding and deleting Windows Task Scheduler tasks kept under the Ixnenex
 * folder. On load it starts a BackgroundWorker whose work is empty. Its completion handler, on the
 * UI thread, makes sure the scheduler library file is present (downloading and size-checking it if
 * not), then creates the WindowsTaskScheduler and TaskManager and fills the task list and time
 * pickers. TaskManager reads tasks through TaskService and parses each task's XML for its exec
 * action. The add handler builds a start time and a repeat interval and passes them to
 * WindowsTaskScheduler.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using Ixnenex.Model;

namespace Ixnenex
{
    public partial class TaskSchedu : Window
    {
        /// <summary>
        /// Assigned only in the completion handler, so the add and delete handlers depend on that
        /// handler having run.
        /// </summary>
        private WindowsTaskScheduler _scheduler;
        private TaskManager _taskManager;
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Supplies the style dictionary name and the resource keys used for colours below.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Used only once, at load, and disposed after it completes.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        public TaskSchedu()
        {
            InitializeComponent();
            // Makes bindings and date pickers format values with the current culture instead of
            // the WPF default.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            MinimizeButton.Click += (s, e) => { WindowState = WindowState.Minimized; };
            MaximizeButton.Click += (s, e) => { WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal; };
            // Handlers run in subscription order, so WindowState is already toggled when the icon
            // is chosen here.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized
                    ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute))
                    : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            CloseButton.Click += (s, e) => { Close(); };
            // Clearing first leaves the chosen style dictionary as the only merged one, and the
            // resource keys below are resolved from it. FindResource throws if the key is absent.
            ResourceDictionary resourceDict = new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) };
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(resourceDict);
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // Based on the existing close-button style, with a hover trigger added. The background
            // is looked up once, so it does not follow later resource changes.
            Style newStyle = new Style(typeof(Button), CloseButton.Style);
            System.Windows.Trigger trigger = new System.Windows.Trigger { Property = IsMouseOverProperty, Value = true };
            Setter setter = new Setter { Property = BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) };
            trigger.Setters.Add(setter);
            newStyle.Triggers.Add(trigger);
            CloseButton.Style = newStyle;
            viewModel = new Model.ViewModel
            {
                FontSize = UserPreferences.BetuMeret,
            };
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws while the worker is busy, so a repeated Loaded event is
            // ignored.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread, so the downloads and message boxes block the window. The relative
        /// path resolves against the current working directory.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!File.Exists("Microsoft.Win32.TaskScheduler.dll"))
            {
                CustomMessageBox.ShowOK("Ehhez a szolgáltatáshoz szükség van egy további összetevőre, amit az updates.example oldalról tudok letölteni. Kis türelmet, amíg letöltöm a szükséges összetevőt.", "", "Rendben");
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    using (WebClient webClient = new WebClient())
                    {
                        // Both files are downloaded before either is checked. Only a failed check
                        // on the first file closes the window; a failed check on the second
                        // deletes that file and setup carries on.
                        webClient.DownloadFile("https://www.updates.example/Microsoft.Win32.TaskScheduler.dll", "Microsoft.Win32.TaskScheduler.dll");
                        webClient.DownloadFile("https://www.updates.example/Diszpecser.exe", "Diszpecser.exe");
                        FileInfo fileInfo = new FileInfo("Microsoft.Win32.TaskScheduler.dll");
                        // A length other than the fixed expected byte count deletes the file and
                        // closes the window before the scheduler is created.
                        if (fileInfo.Length != 333824)
                        {
                            File.Delete("Microsoft.Win32.TaskScheduler.dll");
                            Mouse.OverrideCursor = null;
                            CustomMessageBox.ShowOK($"Probléma volt a szükséges összetevő letöltésével. Kérem értesítse a fejlesztőt.", "", "Rendben");
                            Close();
                            return;
                        }
                        FileInfo fileInfo2 = new FileInfo("Diszpecser.exe");
                        if (fileInfo2.Length != 12288)
                        {
                            File.Delete("Diszpecser.exe");
                            CustomMessageBox.ShowOK($"Probléma volt a szükséges összetevő letöltésével. Kérem értesítse a fejlesztőt.", "", "Rendben");
                        }
                    }
                    Mouse.OverrideCursor = null;
                    // Shown even when the second file failed its check.
                    CustomMessageBox.ShowOK("A telepítés befejeződött.", "", "Rendben");
                }
                catch
                {
                    Mouse.OverrideCursor = null;
                    CustomMessageBox.ShowOK("Nem találom a frissítőt!", "", "Rendben");
                }
            }
            _scheduler = new WindowsTaskScheduler();
            _taskManager = new TaskManager();
            LoadTasks();
            InitializeTimeOptions();
            startDatePicker.SelectedDate = DateTime.Today;
            // After this the worker cannot be started again.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }

        private void LoadTasks()
        {
            List<TaskWithDetails> tasks = _taskManager.ListIxnenexTasks();
            TasksListBox.ItemsSource = tasks;
        }

        private void DeleteTask_Click(object sender, RoutedEventArgs e)
        {
            var selectedTask = (TaskWithDetails)TasksListBox.SelectedItem;
            if (selectedTask != null)
            {
                // ListIxnenexTasks appends " | " to names for display; removing it restores the
                // real name, so "Backup | " becomes "Backup".
                string taskName = selectedTask.Name.EndsWith(" | ") ? selectedTask.Name.Substring(0, selectedTask.Name.Length - 3) : selectedTask.Name;
                _taskManager.DeleteIxnenexTask(taskName);
                LoadTasks();
                // The message shows the name with its display suffix.
                CustomMessageBox.ShowOK($"A(z) {selectedTask.Name} feladat törölve.", "", "Rendben");
            }
            else
            {
                CustomMessageBox.ShowOK("Kérlek válassz ki egy feladatot a törléshez.", "", "Rendben");
            }
        }

        private void InitializeTimeOptions()
        {
            for (int i = 0; i < 24; i++)
            {
                // Items are boxed ints, which AddTask_Click unboxes with (int) casts; a value of
                // any other type would throw there.
                HourComboBox.Items.Add(i);
            }
            for (int i = 0; i < 60; i++)
            {
                MinuteComboBox.Items.Add(i);
            }

            // Because values start at 0, each index equals its value, so the default is 08:00.
            HourComboBox.SelectedIndex = 8;
            MinuteComboBox.SelectedIndex = 0;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void AddTask_Click(object sender, RoutedEventArgs e)
        {
            string taskName = taskNameTextBox.Text;

            if (string.IsNullOrWhiteSpace(taskName))
            {
                CustomMessageBox.ShowOK("Kérem, adja meg a feladat nevét!", "", "Rendben");
                return;
            }

            // With no date picked, today is used.
            DateTime startDate = startDatePicker.SelectedDate ?? DateTime.Today;

            if (HourComboBox.SelectedItem != null && MinuteComboBox.SelectedItem != null)
            {
                int hour = (int)HourComboBox.SelectedItem;
                int minute = (int)MinuteComboBox.SelectedItem;
                // Seconds are set to zero; the hour and minute replace any time part of the picked
                // date.
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, hour, minute, 0);
            }
            else
            {
                CustomMessageBox.ShowOK("Kérem, válasszon ki egy időt!", "", "Rendben");
                return;
            }

            TimeSpan? repititionInterval = null;
            // A checked box with no interval selected leaves the interval null, so the task is
            // created without repetition.
            if (repeatCheckBox.IsChecked == true && RepeatIntervalComboBox.SelectedItem != null)
            {
                var intervalItem = RepeatIntervalComboBox.SelectedItem as ComboBoxItem;
                // Matches on the item's displayed text, so the combo box labels must equal these
                // strings exactly; any other text aborts without creating a task.
                switch (intervalItem?.Content.ToString())
                {
                    case "Napi":
                        repititionInterval = TimeSpan.FromDays(1);
                        break;
                    case "Heti":
                        repititionInterval = TimeSpan.FromDays(7);
                        break;
                    case "10 napi":
                        repititionInterval = TimeSpan.FromDays(10);
                        break;
                    default:
                        CustomMessageBox.ShowOK("Érvénytelen ismétlődési időköz!", "", "Rendben");
                        return;
                }
            }
            var arguments = "";
            // The NAVConnect executable path is passed only when the box is checked; otherwise
            // null goes to CreateTask.
            string executablePath = autoSzamlaCheckBox.IsChecked == true ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NAVConnect", "NAVConnect.exe") : null;

            try
            {
                _scheduler.CreateTask(taskName, startDate, repititionInterval, arguments, executablePath);

                CustomMessageBox.ShowOK("Feladat sikeresen hozzáadva a Windows Feladatütemezőhöz!", "", "Rendben");
                LoadTasks();
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK($"Hiba történt a feladat hozzáadása során: {ex.Message}", "", "Rendben");
            }
        }

        private void TasksListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }

    /// <summary>
    /// A display row. Name, State and Arguments end with separator or label text, so that shown
    /// together they read as one line.
    /// </summary>
    public class TaskWithDetails
    {
        public string Name { get; set; }
        public DateTime LastRunTime { get; set; }
        public DateTime NextRunTime { get; set; }
        public string State { get; set; }
        public string Arguments { get; set; }
        public string ExecutablePath { get; set; }
    }

    public class TaskManager
    {
        /// <summary>
        /// Enumerates every task on the machine and keeps those whose path starts with "\Ixnenex".
        /// The prefix test also matches any folder whose name merely begins with that text.
        /// </summary>
        public List<TaskWithDetails> ListIxnenexTasks()
        {
            using (TaskService ts = new TaskService())
            {
                var tasks = new List<TaskWithDetails>();

                foreach (var task in ts.AllTasks)
                {
                    if (task.Path.StartsWith("\\Ixnenex"))
                    {
                        tasks.Add(new TaskWithDetails
                        {
                            Name = task.Name + " | ",
                            LastRunTime = task.LastRunTime,
                            NextRunTime = task.NextRunTime,
                            State = task.Enabled ? "Engedélyezett | Következő futtatás: " : "Letiltott | Következő futtatás: ",
                            Arguments = $"{GetTaskArguments(task)} | Utolsó futtatás: ",
                            ExecutablePath = GetTaskExecutablePath(task)
                        });
                    }
                }

                return tasks.ToList();
            }
        }

        private string GetTaskArguments(Microsoft.Win32.TaskScheduler.Task task)
        {
            // The definition is parsed as XML from the task itself.
            string xml = task.Xml;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // Task XML uses a default namespace, so XPath needs a prefix bound to it to match any
            // element.
            nsmgr.AddNamespace("ns", "http://schemas.microsoft.com/windows/2004/02/mit/task");

            // Only the first Exec action inside Actions with Context 'Author' is read; with none,
            // an empty string is returned.
            XmlNode actionNode = xmlDoc.SelectSingleNode("//ns:Actions[@Context='Author']/ns:Exec", nsmgr);
            if (actionNode != null)
            {
                XmlNode argumentsNode = actionNode.SelectSingleNode("ns:Arguments", nsmgr);
                if (argumentsNode != null)
                {
                    return argumentsNode.InnerText;
                }
            }

            return string.Empty;
        }

        private string GetTaskExecutablePath(Microsoft.Win32.TaskScheduler.Task task)
        {
            string xml = task.Xml;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("ns", "http://schemas.microsoft.com/windows/2004/02/mit/task");

            XmlNode actionNode = xmlDoc.SelectSingleNode("//ns:Actions[@Context='Author']/ns:Exec", nsmgr);
            if (actionNode != null)
            {
                XmlNode commandNode = actionNode.SelectSingleNode("ns:Command", nsmgr);
                // A missing Command element also gives an empty string.
                return commandNode?.InnerText ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// The full path is the folder plus the bare name, so callers must pass the name without
        /// the display suffix.
        /// </summary>
        public void DeleteIxnenexTask(string taskName)
        {
            using (TaskService ts = new TaskService())
            {
                var task = ts.GetTask("\\Ixnenex\\" + taskName);
                // A task that no longer exists is skipped without error.
                if (task != null)
                {
                    ts.RootFolder.DeleteTask("\\Ixnenex\\" + taskName);
                }
            }
        }
    }
}
