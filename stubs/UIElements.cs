// Stand-in for UnityEngine.UIElements: a tree of elements with classes, styles and callbacks, and
// nothing drawn. Setting a field's value fires its change callback only when the value changes;
// Button.Click() is the host's way to click a button.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }

    public enum ScrollViewMode { Vertical }

    public class StyleSheet : Object
    {
    }

    public class Style
    {
        public DisplayStyle display;
        public float flexGrow;
    }

    public class EventBase
    {
    }

    public class ClickEvent : EventBase
    {
    }

    public class ChangeEvent<T> : EventBase
    {
        public T newValue;
    }

    public class ScheduledItem
    {
        private readonly Action action;
        private long intervalMs;
        private float nextMs;

        internal ScheduledItem(Action action) => this.action = action;

        public ScheduledItem Every(long ms)
        {
            intervalMs = ms;
            return this;
        }

        internal void RunIfDue(float nowMs)
        {
            if (nowMs < nextMs) return;
            nextMs = nowMs + intervalMs;
            action();
        }
    }

    public class Scheduler
    {
        public ScheduledItem Execute(Action action)
        {
            var item = new ScheduledItem(action);
            Engine.scheduled.Add(item);
            return item;
        }
    }

    public class VisualElement
    {
        private readonly List<VisualElement> children = new();
        private readonly HashSet<string> classes = new();
        protected readonly List<Action<EventBase>> callbacks = new();
        public readonly Style style = new();
        public readonly List<StyleSheet> styleSheets = new();
        public readonly Scheduler schedule = new();

        /// <summary>
        /// A child that already has a parent stays under it too in this stub, unlike UI Toolkit,
        /// which moves it to the new parent.
        /// </summary>
        public void Add(VisualElement child) => children.Add(child);
        public IEnumerable<VisualElement> Children() => children;
        public void AddToClassList(string className) => classes.Add(className);
        public bool ClassListContains(string className) => classes.Contains(className);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) classes.Add(className);
            else classes.Remove(className);
        }

        public void RegisterCallback<T>(Action<T> callback) where T : EventBase =>
            callbacks.Add(evt => { if (evt is T typed) callback(typed); });
    }

    public class Label : VisualElement
    {
        public string text;

        public Label(string text = "") => this.text = text;
    }

    public class Button : Label
    {
        public event Action clicked;

        public Button(Action clickEvent = null) => clicked += clickEvent;

        public void Click()
        {
            foreach (var callback in callbacks.ToArray()) callback(new ClickEvent());
            clicked?.Invoke();
        }
    }

    public class ScrollView : VisualElement
    {
        /// <summary>
        /// The mode is ignored here; in UI Toolkit it sets the direction the view scrolls.
        /// </summary>
        public ScrollView(ScrollViewMode mode)
        {
        }
    }

    public class BaseField<T> : VisualElement
    {
        private T current;

        public T value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value)) return;
                var evt = new ChangeEvent<T> { newValue = value };
                current = value;
                foreach (var callback in callbacks.ToArray()) callback(evt);
            }
        }

        public void SetValueWithoutNotify(T newValue) => current = newValue;

        public void RegisterValueChangedCallback(Action<ChangeEvent<T>> callback) => RegisterCallback(callback);
    }

    public class Toggle : BaseField<bool>
    {
    }

    public class IntegerField : BaseField<int>
    {
    }

    public class Slider : BaseField<float>
    {
        /// <summary>
        /// Nothing clamps value to these bounds here, unlike UI Toolkit's Slider, which keeps its
        /// value between lowValue and highValue.
        /// </summary>
        public float lowValue, highValue;
    }

    public class DropdownField : BaseField<string>
    {
        /// <summary>
        /// The choices are not kept in this stub, only the starting value, while UI Toolkit keeps
        /// them as the field's choices.
        /// </summary>
        public DropdownField(List<string> choices, int index)
        {
            SetValueWithoutNotify(choices.Count > index ? choices[index] : null);
        }
    }
}
