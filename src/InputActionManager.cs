using System.Collections.Generic;

/// <summary>Queues the player's actions; the Game applies them to the world on its next update.</summary>
public class InputActionManager {
    private readonly List<object> _queued = new List<object>();

    public void add(object action) {
        _queued.Add(action);
    }

    public List<object> takeAll() {
        var actions = new List<object>(_queued);
        _queued.Clear();
        return actions;
    }
}
