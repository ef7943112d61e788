// Náhrada (stand-in) za System.Windows.Interactivity z Blend SDK: jen triggery a akce, které JalnoRio používá.
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Triggery připojené k prvkům
    /// </summary>
    public static class Interaction
    {
        private static readonly ConditionalWeakTable<DependencyObject, TriggerCollection> Triggers =
            new ConditionalWeakTable<DependencyObject, TriggerCollection>();

        /// <summary>
        /// Vrátí triggery prvku, při prvním volání je vytvoří
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return Triggers.GetValue(obj, o => new TriggerCollection(o));
        }
    }

    /// <summary>
    /// Triggery jednoho prvku; přidaný trigger se k prvku připojí
    /// </summary>
    public class TriggerCollection : Collection<TriggerBase>
    {
        private readonly DependencyObject associatedObject;

        internal TriggerCollection(DependencyObject associatedObject)
        {
            this.associatedObject = associatedObject;
        }

        /// <inheritdoc />
        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            item.Attach(this.associatedObject);
        }
    }

    /// <summary>
    /// Trigger, který spouští své akce
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase
    {
        /// <summary>
        /// Akce spouštěné triggerem
        /// </summary>
        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();

        /// <summary>
        /// Prvek, ke kterému je trigger připojen
        /// </summary>
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject associatedObject)
        {
            this.AssociatedObject = associatedObject;
            this.OnAttached();
        }

        /// <summary>
        /// Volá se po připojení k prvku
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Spustí všechny akce triggeru
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in this.Actions)
            {
                action.Invoke(this.AssociatedObject, parameter);
            }
        }
    }

    /// <summary>
    /// Trigger spouštěný událostí EventName prvku, ke kterému je připojen
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        private static readonly MethodInfo OnEventMethod =
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Název události
        /// </summary>
        public string EventName { get; set; }

        /// <inheritdoc />
        protected override void OnAttached()
        {
            EventInfo info = this.AssociatedObject.GetType().GetEvent(this.EventName);
            info.AddEventHandler(this.AssociatedObject, Delegate.CreateDelegate(info.EventHandlerType, this, OnEventMethod));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            this.InvokeActions(e);
        }
    }

    /// <summary>
    /// Akce spouštěná triggerem
    /// </summary>
    public abstract class TriggerAction
    {
        /// <summary>
        /// Prvek triggeru, který akci spustil
        /// </summary>
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Invoke(DependencyObject associatedObject, object parameter)
        {
            this.AssociatedObject = associatedObject;
            this.Invoke(parameter);
        }

        /// <summary>
        /// Provedení akce
        /// </summary>
        protected abstract void Invoke(object parameter);
    }

    /// <summary>
    /// Akce nad cílem: TargetObject, jinak prvek jménem TargetName
    /// </summary>
    public abstract class TargetedTriggerAction<T> : TriggerAction
        where T : class
    {
        /// <summary>
        /// Jméno cíle v oboru jmen prvku triggeru
        /// </summary>
        public string TargetName { get; set; }

        /// <summary>
        /// Cíl zadaný přímo
        /// </summary>
        public object TargetObject { get; set; }

        /// <summary>
        /// Cíl akce
        /// </summary>
        protected T Target => (this.TargetObject ?? (this.AssociatedObject as FrameworkElement)?.FindName(this.TargetName)) as T;
    }
}
