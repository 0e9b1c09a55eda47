using UnityEngine;

/// <summary>Entry point: holds the Game and the input, and runs the game each frame.</summary>
public class PiperMain : MonoBehaviour {
    public static PiperMain p;

    public Game game;
    public GameInput input;

    void Awake() {
        p = this;
        game = new Game();
        input = new GameInput();
    }

    void Start() {
        game.playerObject = FindObjectOfType<FirstPersonController>();
    }

    void Update() {
        game.update(Time.deltaTime);
    }
}
