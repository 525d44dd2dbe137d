/// <summary>
/// Receives the presses of the buttons under it (ST_UIManager routes a press to the nearest one
/// above the button).
/// </summary>
public interface STEZ_IController {
    /// <summary>
    /// True when the press was handled.
    /// </summary>
    bool OnButtonPressed(STEZ_ButtonAction iButton);
}
