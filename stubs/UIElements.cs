// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements; the engine can't be had here): an element tree with names, classes and inline style, and a schedule run by the host's frame loop. Nothing is laid out or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements;

public enum DisplayStyle { Flex, None }
public enum Visibility { Visible, Hidden }

public class UxmlFactory<T> where T : VisualElement, new() { }

// Inline style: the properties are kept as plain values.
public sealed class InlineStyle {
    public DisplayStyle display { get; set; } = DisplayStyle.Flex;
    public Visibility visibility { get; set; } = Visibility.Visible;
}

public class VisualElement {
    readonly List<VisualElement> children = new();
    readonly List<string> classes = new();

    public string name { get; set; }
    public VisualElement parent { get; private set; }
    public InlineStyle style { get; } = new InlineStyle();
    public IVisualElementScheduler schedule => Scheduler.instance;

    public int childCount => children.Count;
    public VisualElement this[int index] => children[index];
    public IEnumerable<VisualElement> Children() => children.ToArray();
    public void Add(VisualElement child) {
        child.parent?.Remove(child);
        children.Add(child);
        child.parent = this;
    }
    public void Remove(VisualElement child) { if (children.Remove(child)) child.parent = null; }
    public void Clear() {
        foreach (var c in children) c.parent = null;
        children.Clear();
    }

    // First match, depth first, this element included (as Unity's query does).
    public T Q<T>(string name = null, string className = null) where T : VisualElement {
        if (this is T t && (name == null || this.name == name) && (className == null || ClassListContains(className))) return t;
        foreach (var c in children) {
            var found = c.Q<T>(name, className);
            if (found != null) return found;
        }
        return null;
    }

    public void AddToClassList(string className) { if (!classes.Contains(className)) classes.Add(className); }
    public void RemoveFromClassList(string className) => classes.Remove(className);
    public void EnableInClassList(string className, bool enable) { if (enable) AddToClassList(className); else RemoveFromClassList(className); }
    public bool ClassListContains(string className) => classes.Contains(className);
}

public class Label : VisualElement {
    public string text { get; set; }
    public Label() : this(string.Empty) { }
    public Label(string text) { this.text = text; }
}

public interface IVisualElementScheduler {
    IVisualElementScheduledItem Execute(Action timerUpdateEvent);
}

public interface IVisualElementScheduledItem {
    IVisualElementScheduledItem StartingIn(long delayMs);
}

sealed class Scheduler : IVisualElementScheduler {
    internal static readonly Scheduler instance = new();
    public IVisualElementScheduledItem Execute(Action action) {
        var item = new ScheduledItem(action);
        ScheduledItem.pending.Add(item);
        return item;
    }
}

// Runs once, in the first frame after the one it was made in, once its delay has passed.
sealed class ScheduledItem : IVisualElementScheduledItem {
    internal static readonly List<ScheduledItem> pending = new();
    readonly Action action;
    readonly double madeAt = Time.ut;
    readonly int madeIn = Time.frameCount;
    long delay;
    internal ScheduledItem(Action action) { this.action = action; }
    public IVisualElementScheduledItem StartingIn(long delayMs) { delay = delayMs; return this; }

    internal static void RunDue() {
        foreach (var item in pending.ToArray()) {
            if (Time.frameCount <= item.madeIn || (Time.ut - item.madeAt) * 1000.0 + 1e-3 < item.delay) continue;
            pending.Remove(item);
            item.action();
        }
    }
}
