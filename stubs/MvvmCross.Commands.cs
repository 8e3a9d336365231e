// Stand-in for MvvmCross 6's commands and its Messenger plugin (not served by the registry),
// written from this repository's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();

        void RaiseCanExecuteChanged();
    }

    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : this(p => { execute(p); return Task.CompletedTask; }, canExecute)
        {
        }

        protected MvxCommand(Func<T, Task> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke((T)parameter) ?? true;

        public async void Execute(object parameter) => await ExecuteAsync(parameter);

        public void Execute() => Execute(null);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (CanExecute(parameter))
            {
                await _execute((T)parameter);
            }
        }

        /// <summary>
        /// This stub raises the event on the calling thread, whereas MvvmCross by default raises
        /// CanExecuteChanged on the main thread.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxCommand : MvxCommand<object>
    {
        public MvxCommand(Action execute, Func<bool> canExecute = null)
            : base(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }
    }

    public class MvxAsyncCommand : MvxCommand<object>
    {
        /// <summary>
        /// Runs may overlap here because CanExecute ignores a run in progress, while MvvmCross's
        /// MvxAsyncCommand by default reports false until the running task ends.
        /// </summary>
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
            : base(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }
    }
}

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        public object Sender { get; }

        protected MvxMessage(object sender)
        {
            Sender = sender;
        }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    // Ends its subscription when disposed; a weak subscription lasts as long as its token.
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _unsubscribe;
        private object _deliveryAction;

        public MvxSubscriptionToken(Action unsubscribe, object deliveryAction)
        {
            _unsubscribe = unsubscribe;
            _deliveryAction = deliveryAction;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke();
            _unsubscribe = null;
            _deliveryAction = null;
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        private class Subscription
        {
            public Type MessageType;
            public bool OnMainThread;
            public Delegate Strong;
            public WeakReference<Delegate> Weak;
        }

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage
            => Add(deliveryAction, reference, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage
            => Add(deliveryAction, reference, true);

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, bool onMainThread)
        {
            var subscription = new Subscription { MessageType = typeof(TMessage), OnMainThread = onMainThread };
            if (reference == MvxReference.Strong)
                subscription.Strong = deliveryAction;
            else
                subscription.Weak = new WeakReference<Delegate>(deliveryAction);

            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }

            return new MvxSubscriptionToken(() => { lock (_subscriptions) _subscriptions.Remove(subscription); }, deliveryAction);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            var deliveries = new List<(Action<TMessage>, bool)>();
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions.Where(s => s.MessageType == message.GetType()).ToList())
                {
                    Delegate action = subscription.Strong;
                    if (action == null && !subscription.Weak.TryGetTarget(out action))
                        _subscriptions.Remove(subscription);
                    else
                        deliveries.Add(((Action<TMessage>)action, subscription.OnMainThread));
                }
            }

            foreach (var (action, onMainThread) in deliveries)
            {
                if (onMainThread)
                    MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() => action(message));
                else
                    action(message);
            }
        }
    }
}
