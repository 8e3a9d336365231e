// Stand-in for STAmina's Android host (002_STAmina: MainView, the fragments, the presenter, ExerciseView and
// ExerciseService, PersonalBestExerciseView), which cannot run here. It shows the core's view models as a stack
// on the console, calls the view lifecycle as the views do, and turns typed lines into taps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using STAmina.Core.Infrastructure;
using STAmina.Core.Services;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.About;
using STAmina.Core.ViewModels.Exercise;
using STAmina.Core.ViewModels.License;
using STAmina.Core.ViewModels.Main;
using STAmina.Core.ViewModels.PersonalBest;
using STAmina.Core.ViewModels.Settings;
using STAmina.Core.ViewModels.Tables;
using STAmina.Core2;
using STAmina.Core2.Infrastructure;

namespace STAmina.ConsoleHost
{
    public class Host : IMvxViewPresenter
    {
        // Shown in MainView's content without the back stack: showing one replaces the others.
        private static readonly Type[] RootFragments =
        {
            typeof(TablesViewModel), typeof(PersonalBestViewModel), typeof(GenerateTableViewModel),
            typeof(HistoryViewModel), typeof(StatisticsViewModel), typeof(NotificationsViewModel), typeof(SettingsViewModel), typeof(AboutViewModel)
        };

        // Activities of their own; every other view model is a fragment in MainView.
        private static readonly Type[] Activities =
        {
            typeof(LicenseViewModel), typeof(MainViewModel), typeof(ExerciseViewModel), typeof(PersonalBestExerciseViewModel)
        };

        private readonly TextReader _input;
        private readonly TextWriter _output;
        private bool _mainViewForFragment;

        public List<MvxViewModel> Stack { get; } = new List<MvxViewModel>();

        public MenuViewModel Menu { get; private set; }

        public MvxViewModel Top => Stack.LastOrDefault();

        public MvxNavigationService Navigation { get; }

        public TimerService ExerciseTimer { get; private set; }

        public bool Ended { get; private set; }

        public Host(TextReader input, TextWriter output, MvxNavigationService navigation)
        {
            _input = input;
            _output = output;
            Navigation = navigation;
            navigation.Presenter = this;
        }

        // Both the commands and the dialogs read here, one line at a time.
        public string ReadLine()
        {
            lock (_input)
            {
                return _input.ReadLine();
            }
        }

        public async Task Show(MvxViewModel viewModel, MvxBundle presentationBundle)
        {
            if (viewModel is MenuViewModel menu)
            {
                Menu = menu;
                return;
            }

            var main = Stack.FindIndex(o => o is MainViewModel);
            if (presentationBundle?.Data.ContainsKey(PresentationBundleFlagKeys.ClearStack) == true || RootFragments.Contains(viewModel.GetType()))
            {
                await CloseAbove(main);
            }

            if (!Activities.Contains(viewModel.GetType()) && main < 0)
            {
                _mainViewForFragment = true;
                await Navigation.Navigate<MainViewModel>();
            }

            if (Top is LicenseViewModel)
            {
                await Close(Top);
            }

            if (Top != null)
            {
                Hide(Top);
            }

            Stack.Add(viewModel);
            Appear(viewModel);

            if (viewModel is MainViewModel mainViewModel)
            {
                if (_mainViewForFragment)
                    mainViewModel.ShowMenu();
                else
                    mainViewModel.ShowMenuAndFirstViewModel();
                _mainViewForFragment = false;
            }

            if (viewModel is ExerciseViewModel exercise && exercise.IsInitialized)
            {
                ExerciseTimer = new TimerService(exercise.TableId, exercise.Intervals, exercise.CurrentTime, exercise.CurrentIntervalIndex, exercise.IsWonkaTable);
                ExerciseTimer.Start();
            }
        }

        public async Task<bool> Close(MvxViewModel viewModel)
        {
            var index = Stack.IndexOf(viewModel);
            if (index < 0)
                return false;

            Stack.RemoveAt(index);
            var wasTop = index == Stack.Count;
            if (wasTop)
                Hide(viewModel);

            if (viewModel is IKillable killable)
                await killable.Kill();

            if (viewModel is ExerciseViewModel)
            {
                ExerciseTimer?.Dispose();
                ExerciseTimer = null;
            }

            if (wasTop && Top != null)
                Appear(Top);

            return true;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            // As Setup's handler pops the fragment back stack: the root fragment stays.
            if (hint is MvxPanelPopToRootPresentationHint)
                await CloseAbove(Stack.FindIndex(o => o is MainViewModel) + 1);

            return true;
        }

        private async Task CloseAbove(int index)
        {
            while (index >= 0 && Stack.Count > index + 1)
                await Close(Top);
        }

        /// <summary>
        /// The three appearing calls run back to back here, while an Android view raises them from
        /// separate lifecycle callbacks. They run again each time a view model comes back to the
        /// top.
        /// </summary>
        private static void Appear(MvxViewModel viewModel)
        {
            viewModel.ViewCreated();
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
        }

        /// <summary>
        /// All three leaving calls run at once, ViewDestroy included, even for a view model that is
        /// only covered and stays on the stack. Android usually only stops a covered activity
        /// without destroying it.
        /// </summary>
        private static void Hide(MvxViewModel viewModel)
        {
            viewModel.ViewDisappearing();
            viewModel.ViewDisappeared();
            viewModel.ViewDestroy();
        }

        // What the Android back button does on the top screen.
        public async Task Back()
        {
            switch (Top)
            {
                case ExerciseViewModel exercise:
                    if (!await exercise.OnBackPressed())
                        return;

                    if (exercise.ExerciseCompleted)
                    {
                        exercise.OkButtonCommand.Execute(null);
                        return;
                    }

                    ExerciseTimer.Stop();
                    await ExerciseTimer.SaveHistory();
                    await Close(exercise);
                    break;
                case PersonalBestExerciseViewModel attempt:
                    await attempt.TapAction(true);
                    break;
                case MvxViewModel root when RootFragments.Contains(root.GetType()) && !(root is TablesViewModel):
                    Stack.OfType<MainViewModel>().First().ShowTablesCommand.Execute(null);
                    break;
                default:
                    if (Stack.Count > 1 && !(Stack[Stack.Count - 2] is MainViewModel))
                        await Close(Top);
                    else
                        Ended = true;
                    break;
            }
        }

        // Waits until no navigation is under way.
        public async Task Settle()
        {
            do
            {
                await Task.Delay(30);
            }
            while (Navigation.Pending > 0);
        }

        public async Task Run()
        {
            Print();
            string line;
            while (!Ended && (line = ReadLine()) != null)
            {
                try
                {
                    await Execute(line);
                }
                catch (Exception e)
                {
                    _output.WriteLine($"error: {e.GetBaseException().Message}");
                }

                Print();
            }
        }

        // One typed line: back, quit, show, menu [n], <Command> [argument], <Path>=<value> or <Method> [arguments].
        public async Task Execute(string line)
        {
            line = line.Trim();
            var menuItem = Regex.Match(line, @"^menu\s+(\d+)$");
            if (line == "back")
                await Back();
            else if (line == "quit")
                Ended = true;
            else if (line == "menu")
                PrintItems(Menu.MenuItems);
            else if (menuItem.Success)
                Menu.SelectMenuItemCommand.Execute(Menu.MenuItems[int.Parse(menuItem.Groups[1].Value)]);
            else if (line.Contains("="))
                Set(line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1).Trim());
            else if (line.Length > 0 && line != "show")
                await Invoke(line);

            await Settle();
        }

        private async Task Invoke(string line)
        {
            var parts = line.Split(new[] { ' ' }, 2);
            var (target, member) = Resolve(parts[0]);
            var property = target.GetType().GetProperty(member);
            if (property?.GetValue(target) is ICommand command)
            {
                var argument = parts.Length > 1 ? Value(parts[1]) : null;
                if (!command.CanExecute(argument))
                    _output.WriteLine($"{member} cannot run now");
                else if (command.GetType().GetMethod("ExecuteAsync")?.Invoke(command, new[] { argument }) is Task task)
                    await task;
                else
                    command.Execute(argument);
                return;
            }

            // A method takes its arguments after its name, as typed values or as items (Tables[0]).
            var arguments = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            var method = target.GetType().GetMethods().FirstOrDefault(o => o.Name == member && o.GetParameters().Length == arguments.Length)
                ?? throw new ArgumentException($"no command or method {member} taking {arguments.Length} arguments");
            var values = method.GetParameters().Select((p, i) => Typed(p.ParameterType) ? Parse(arguments[i], p.ParameterType) : Value(arguments[i])).ToArray();
            if (method.Invoke(target, values) is Task result)
                await result;
        }

        private void Set(string path, string text)
        {
            var (target, member) = Resolve(path);
            var property = target.GetType().GetProperty(member) ?? throw new ArgumentException($"no property {member}");
            var type = property.PropertyType;
            if (Typed(type))
            {
                property.SetValue(target, Parse(text, type));
                return;
            }

            // An item by its text, only from the list that the screen offers for it: SelectedVoiceOption from VoiceOptions.
            var options = Regex.Replace(member, "^Selected(.*?)(Option)?$", "$1Options");
            var value = (target.GetType().GetProperty(options)?.GetValue(target) as IEnumerable)?.Cast<object>().FirstOrDefault(o => o.ToString() == text)
                ?? throw new ArgumentException($"no {type.Name} '{text}' in {options}");
            property.SetValue(target, value);
        }

        // Typed in as text: texts, times (h:mm:ss), enums, flags and numbers.
        private static bool Typed(Type type)
        {
            return type == typeof(string) || type == typeof(TimeSpan) || type.IsEnum || type == typeof(bool) || type == typeof(int) || type == typeof(double);
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // An item of the top view model's collections (Tables[0]), or the text itself.
        private object Value(string text)
        {
            try
            {
                var (target, member) = Resolve(text);
                return member == null ? target : target.GetType().GetProperty(member)?.GetValue(target) ?? text;
            }
            catch (ArgumentException)
            {
                return text;
            }
        }

        // Follows a path such as CustomTableRounds[1].Rest from the top view model to the object that holds its last member.
        private (object, string) Resolve(string path)
        {
            object target = Top;
            var steps = path.Split('.');
            for (var i = 0; i < steps.Length; i++)
            {
                var step = Regex.Match(steps[i], @"^(\w+)(?:\[(\d+)\])?$");
                if (!step.Success)
                    throw new ArgumentException($"cannot read '{path}'");

                if (i == steps.Length - 1 && !step.Groups[2].Success)
                    return (target, step.Groups[1].Value);

                target = target.GetType().GetProperty(step.Groups[1].Value)?.GetValue(target) ?? throw new ArgumentException($"no {step.Groups[1].Value}");
                if (step.Groups[2].Success)
                    target = ((IEnumerable)target).Cast<object>().ElementAt(int.Parse(step.Groups[2].Value));
            }

            return (target, null);
        }

        // The top view model: its type, its properties (a collection one item a line) and its commands.
        public void Print()
        {
            if (Top == null)
                return;

            _output.WriteLine($"== {Top.GetType().Name}");
            var commands = new List<string>();
            foreach (var property in Properties(Top).OrderBy(p => p.Name))
            {
                if (typeof(ICommand).IsAssignableFrom(property.PropertyType))
                {
                    commands.Add(property.Name);
                    continue;
                }

                var value = Read(property, Top);
                if (value is IEnumerable items && !(value is string))
                {
                    _output.WriteLine($"{property.Name}:");
                    PrintItems(items);
                }
                else
                {
                    _output.WriteLine($"{property.Name} = {Describe(value)}");
                }
            }

            _output.WriteLine($"commands: {string.Join(", ", commands)}");
        }

        private void PrintItems(IEnumerable items)
        {
            var index = 0;
            foreach (var item in items)
                _output.WriteLine($"  [{index++}] {Describe(item)}");
        }

        // An item's text, number and flag properties, and those of the objects that it holds.
        private static string Describe(object value, int depth = 0)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is TimeSpan || value is DateTime || value is Exception)
                return value is Exception e ? $"<{e.GetBaseException().Message}>" : $"{value}";

            if (depth > 2 || value is IEnumerable || value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                return value.ToString();

            var parts = Properties(value)
                .Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType))
                .Select(p => (p.Name, Value: Read(p, value)))
                .Where(p => !(p.Value is MvxViewModel) && !(p.Value is IEnumerable && !(p.Value is string)))
                .Select(p => $"{p.Name}={Describe(p.Value, depth + 1)}");
            return $"{{{string.Join(", ", parts)}}}";
        }

        // The public properties that a view shows: not the texts' catalogue nor the application's name.
        private static IEnumerable<PropertyInfo> Properties(object value)
        {
            return value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.Name != "Strings" && p.Name != "ApplicationName");
        }

        private static object Read(PropertyInfo property, object target)
        {
            try
            {
                return property.GetValue(target);
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException;
            }
        }
    }
}
