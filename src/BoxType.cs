/// <summary>
/// Message box layouts: text only with OK, image plus text with OK, or image plus text with Buy.
/// </summary>
public enum BoxType
{
    eAllText_OK,
    eImageText_OK,
    eImageText_Buy,
    eMessageBox = eAllText_OK,  // PopupMessage's name for the one-button text box
}
