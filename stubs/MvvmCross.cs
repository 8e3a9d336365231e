// Stand-in for MvvmCross 6 (not served by the registry): the IoC container, the application and its start,
// view models, navigation, bundles and presentation hints, as this repository's core calls them.
// Written from those callers; the platform's presenter and main thread are the host's (stubs/ConsoleHost).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MvvmCross
{
    public static class Mvx
    {
        public static MvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();

        public static T Resolve<T>() => IoCProvider.Resolve<T>();

        public static void RegisterSingleton<T>(T instance) => IoCProvider.RegisterSingleton(instance);

        public static void RegisterSingleton<T>(Func<T> factory) => IoCProvider.RegisterSingleton(factory);

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface
            => IoCProvider.LazyConstructAndRegisterSingleton<TInterface, TType>();
    }
}

namespace MvvmCross.IoC
{
    public class MvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            _resolvers[typeof(TFrom)] = () => IoCConstruct(typeof(TTo));
        }

        public void RegisterSingleton<T>(T instance)
        {
            _resolvers[typeof(T)] = () => instance;
        }

        public void RegisterSingleton<T>(Func<T> factory)
        {
            RegisterLazySingleton(typeof(T), () => factory());
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface
        {
            RegisterLazySingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));
        }

        public void RegisterLazySingleton(Type type, Func<object> create)
        {
            var instance = new Lazy<object>(create);
            _resolvers[type] = () => instance.Value;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!_resolvers.TryGetValue(type, out var resolver))
            {
                // An unregistered type throws InvalidOperationException here, whereas MvvmCross
                // throws its MvxIoCResolveException.
                throw new InvalidOperationException($"{type.FullName} is not registered");
            }

            return resolver();
        }

        public object IoCConstruct(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                if (parameters.All(p => _resolvers.ContainsKey(p.ParameterType)))
                {
                    return constructor.Invoke(parameters.Select(p => Resolve(p.ParameterType)).ToArray());
                }
            }

            throw new InvalidOperationException($"No constructor of {type.FullName} can be resolved");
        }
    }
}

namespace MvvmCross.Base
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    public abstract class MvxSingleton<TInterface> where TInterface : class
    {
        public static TInterface Instance { get; private set; }

        protected MvxSingleton()
        {
            // A second instance silently takes over Instance in this stub, whereas MvvmCross's
            // MvxSingleton throws when an instance already exists.
            Instance = this as TInterface;
        }
    }
}

namespace MvvmCross.UI
{
    public class MvxColor
    {
        public int R { get; }
        public int G { get; }
        public int B { get; }
        public int A { get; }

        public MvxColor(int red, int green, int blue, int alpha)
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}

namespace MvvmCross.ViewModels
{
    public abstract class MvxViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            // The event is raised on the calling thread here, whereas MvvmCross by default
            // marshals property-changed events to the main thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
            => MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(action, maskExceptions);

        public virtual void Prepare() { }

        public virtual void Start() { }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewCreated() { }

        public virtual void ViewAppearing() { }

        public virtual void ViewAppeared() { }

        public virtual void ViewDisappearing() { }

        public virtual void ViewDisappeared() { }

        public virtual void ViewDestroy(bool viewFinishing = true) { }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel
    {
        public abstract void Prepare(TParameter parameter);
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        protected MvxTypeList CreatableTypes()
            => new MvxTypeList(GetType().Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors().Any()));

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : IMvxAppStart
            => Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
    }

    public class MvxTypeList
    {
        private readonly IEnumerable<Type> _types;

        public MvxTypeList(IEnumerable<Type> types)
        {
            _types = types;
        }

        public MvxTypeList EndingWith(string suffix) => new MvxTypeList(_types.Where(t => t.Name.EndsWith(suffix)));

        // The types are registered under the interfaces that they implement.
        public MvxTypeList AsInterfaces() => this;

        public void RegisterAsLazySingleton()
        {
            foreach (var type in _types)
            {
                foreach (var service in type.GetInterfaces())
                {
                    // Each interface gets its own lazy instance here, so a type with two
                    // interfaces is built twice, while MvvmCross shares one lazily made instance
                    // among all of them.
                    Mvx.IoCProvider.RegisterLazySingleton(service, () => Mvx.IoCProvider.IoCConstruct(type));
                }
            }
        }
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected IMvxApplication Application { get; }

        protected IMvxNavigationService NavigationService { get; }

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        public Task StartAsync(object hint = null) => NavigateToFirstViewModel(hint);

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public class MvxBundle
    {
        public IDictionary<string, string> Data { get; }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }
    }

    public class MvxPresentationHint
    {
        public MvxBundle Body { get; }

        public MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle(null);
        }
    }

    public static class PresentationBundleFlagKeys
    {
        public const string ClearStack = "__CLEAR_STACK__";
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>(MvxBundle presentationBundle = null) where TViewModel : MvxViewModel;

        Task Navigate<TViewModel, TParameter>(TParameter param, MvxBundle presentationBundle = null) where TViewModel : MvxViewModel<TParameter>;

        Task<bool> Close(MvxViewModel viewModel);

        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    // What shows the view models: the platform's presenter.
    public interface IMvxViewPresenter
    {
        Task Show(MvxViewModel viewModel, MvxBundle presentationBundle);

        Task<bool> Close(MvxViewModel viewModel);

        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        public IMvxViewPresenter Presenter { get; set; }

        // How many navigations are under way.
        public int Pending => _pending;

        private int _pending;

        public Task Navigate<TViewModel>(MvxBundle presentationBundle = null) where TViewModel : MvxViewModel
            => Show((MvxViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel)), null, presentationBundle);

        public Task Navigate<TViewModel, TParameter>(TParameter param, MvxBundle presentationBundle = null) where TViewModel : MvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            return Show(viewModel, () => viewModel.Prepare(param), presentationBundle);
        }

        private async Task Show(MvxViewModel viewModel, Action prepare, MvxBundle presentationBundle)
        {
            Interlocked.Increment(ref _pending);
            try
            {
                await Load(viewModel, prepare);
                await Presenter.Show(viewModel, presentationBundle);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"navigation to {viewModel.GetType().Name} failed: {e}");
                throw;
            }
            finally
            {
                Interlocked.Decrement(ref _pending);
            }
        }

        private static async Task Load(MvxViewModel viewModel, Action prepare)
        {
            if (viewModel.GetType().GetMethod("Init", Type.EmptyTypes)?.Invoke(viewModel, null) is Task init)
            {
                await init;
            }

            viewModel.Prepare();
            prepare?.Invoke();
            viewModel.Start();
            await viewModel.Initialize();
        }

        public Task<bool> Close(MvxViewModel viewModel) => Presenter.Close(viewModel);

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Presenter.ChangePresentation(hint);
    }
}
