// Stand-in for UnityEngine.UIElements VisualElement and Label (Unity UI Toolkit): the element tree, class list, inline style, scheduler and a text dump of the visible tree.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
        public struct Hierarchy
        {
            private readonly VisualElement owner;

            internal Hierarchy(VisualElement owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Only Children is offered here; Unity's Hierarchy also adds, inserts and removes
            /// children.
            /// </summary>
            public IEnumerable<VisualElement> Children()
            {
                return owner.Children();
            }
        }

        private readonly List<VisualElement> children = new List<VisualElement>();
        private readonly List<string> classes = new List<string>();
        private readonly InlineStyle inlineStyle = new InlineStyle();

        public string name { get; set; }
        public string tooltip { get; set; }
        public VisualElement parent { get; private set; }
        public IStyle style => inlineStyle;
        public IVisualElementScheduler schedule => scheduler;
        public Hierarchy hierarchy => new Hierarchy(this);

        public void Add(VisualElement child)
        {
            child.parent?.children.Remove(child);
            children.Add(child);
            child.parent = this;
        }

        public void Clear()
        {
            foreach (var child in children)
            {
                child.parent = null;
            }
            children.Clear();
        }

        public IEnumerable<VisualElement> Children()
        {
            return children.ToArray();
        }

        public void AddToClassList(string className)
        {
            if (!classes.Contains(className))
            {
                classes.Add(className);
            }
        }

        public void RemoveFromClassList(string className)
        {
            classes.Remove(className);
        }

        public bool ClassListContains(string cls)
        {
            return classes.Contains(cls);
        }

        public void EnableInClassList(string className, bool enable)
        {
            if (enable)
            {
                AddToClassList(className);
            }
            else
            {
                RemoveFromClassList(className);
            }
        }

        private bool isShown => !(inlineStyle.display == DisplayStyle.None) && !(inlineStyle.visibility == Visibility.Hidden);

        // The document's style sheet: of its rules only `display: none` on class selectors is honoured.
        internal StyleSheet styleSheet;

        public string DumpText()
        {
            var sb = new StringBuilder();
            var hiddenRules = new List<string[]>();
            for (VisualElement e = this; e != null; e = e.parent)
            {
                if (e.styleSheet != null)
                {
                    hiddenRules.AddRange(e.styleSheet.hiddenSelectors());
                }
            }
            dumpInto(sb, hiddenRules);
            return sb.ToString();
        }

        private bool hiddenBy(List<string[]> rules)
        {
            foreach (string[] selector in rules)
            {
                int k = selector.Length - 1;
                if (!ClassListContains(selector[k--]))
                {
                    continue;
                }
                for (VisualElement a = parent; a != null && k >= 0; a = a.parent)
                {
                    if (a.ClassListContains(selector[k]))
                    {
                        k--;
                    }
                }
                if (k < 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void dumpInto(StringBuilder sb, List<string[]> hiddenRules)
        {
            if (!isShown || hiddenBy(hiddenRules))
            {
                return;
            }
            if (this is Label t && !string.IsNullOrEmpty(t.text))
            {
                sb.Append(t.text).Append('\n');
            }
            foreach (var child in children)
            {
                child.dumpInto(sb, hiddenRules);
            }
        }

        private static readonly List<ScheduledItem> scheduled = new List<ScheduledItem>();
        private static float schedulerTime;
        private static readonly Scheduler scheduler = new Scheduler();

        /// <summary>
        /// Scheduled actions run only when this is called with a time in seconds, while Unity's
        /// panels advance their schedulers by themselves each frame.
        /// </summary>
        internal static void StandInAdvanceSchedulers(float time)
        {
            schedulerTime = time;
            foreach (var item in scheduled.ToArray())
            {
                item.update(time);
            }
            scheduled.RemoveAll(i => i.done);
        }

        private class Scheduler : IVisualElementScheduler
        {
            /// <summary>
            /// One static scheduler serves every element, and its items run whether or not the
            /// element is in a panel; Unity runs them only while the element is attached.
            /// </summary>
            public IVisualElementScheduledItem Execute(Action timerUpdateEvent)
            {
                var item = new ScheduledItem(timerUpdateEvent, schedulerTime);
                scheduled.Add(item);
                return item;
            }
        }

        private class ScheduledItem : IVisualElementScheduledItem
        {
            private readonly Action action;
            private float nextRun;
            internal bool done;

            public ScheduledItem(Action action, float now)
            {
                this.action = action;
                nextRun = now;
            }

            /// <summary>
            /// Each item runs once, after the delay; Unity's scheduled item also offers Every,
            /// Until, Pause and Resume, which are absent here.
            /// </summary>
            public IVisualElementScheduledItem StartingIn(long delayMs)
            {
                nextRun = schedulerTime + delayMs / 1000f;
                return this;
            }

            internal void update(float time)
            {
                if (done || time < nextRun)
                {
                    return;
                }
                done = true;
                action();
            }
        }
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action timerUpdateEvent);
    }

    public interface IVisualElementScheduledItem
    {
        IVisualElementScheduledItem StartingIn(long delayMs);
    }

    public class Label : VisualElement
    {
        public string text { get; set; } = "";

        public Label()
        {
        }

        public Label(string text)
        {
            this.text = text;
        }
    }
}
