/*
 * Shows one modal message box through the immediate-mode GUI. initMessageSystem must run first: it
 * loads the frame and button textures and computes the box and button rectangles from the screen
 * size. A showMessage overload then sets the shared message state. Update samples the left mouse
 * button into a cache, and OnGUI draws the box with one or two buttons, consumes that cached
 * click, and clears the message before running the chosen callback. A message shown with no
 * callback has no buttons and is cleared by a timed coroutine instead.
 */
using System.Collections;
using UnityEngine;

public class MessageSystem : MonoBehaviour
{
    /// <summary>
    /// Text of the box on screen; null means no message is shown and OnGUI draws nothing.
    /// </summary>
    protected string _ActiveMessage;
    protected ButtonOKClicked _ActiveMessageonClick;
    protected string _messageButtonID;
    /// <summary>
    /// Box rectangle in GUI coordinates; the BTN_ rectangles are placed relative to it and the
    /// BTN_TXT_ ones centre labels inside those.
    /// </summary>
    protected Rect MESSAGE_IND;
    protected Rect BTN_11;
    protected Rect BTN_12;
    protected Rect BTN_1;
    protected Rect BTN_TXT_11;
    protected Rect BTN_TXT_12;
    protected Rect BTN_TXT_1;
    protected GUIStyle _msgStyle;
    protected GUIStyle _btnStyle;
    protected Texture2D _btnSmall;
    protected string _additionalMessageButtonID;
    protected ButtonOKClicked _ActiveMessageAdditionalonClick;
    protected Texture2D _ramkaBigTexture;
    protected float scale;
    /// <summary>
    /// Seconds left during which clicks are ignored; initMessageSystem sets it to 0.3 and Update
    /// counts it down.
    /// </summary>
    protected float delayCount;
    /// <summary>
    /// Click seen by Update for the current frame; OnGUI clears it at its end so each click is
    /// acted on once.
    /// </summary>
    bool _cachedMouseButtonDown;
    Vector3 _cachedMousePosition;

    public delegate void ButtonOKClicked();

    protected virtual void initTextures(ResHolder rsh)
    {
        _ramkaBigTexture = rsh.FindTexture("ramkapom");
        _btnSmall = rsh.FindTexture("buttonsmall");
    }

    public virtual void initMessageSystem(Font mainFont, ResHolder rsh)
    {
        initTextures(rsh);
        delayCount = 0.3f;
        _cachedMouseButtonDown = false;
        _ActiveMessage = null;
        _ActiveMessageonClick = null;
        _msgStyle = new GUIStyle();

        _msgStyle.normal.background = _ramkaBigTexture;

        _msgStyle.wordWrap = true;
        _msgStyle.font = mainFont;
        _msgStyle.normal.textColor = Color.black;



        _btnStyle = new GUIStyle();
        _btnStyle.font = mainFont;



        // The box keeps the frame texture's proportions and fills half of the shorter screen side.
        // Example: a 1920x1080 screen with an 800x600 frame gives ramkH 540, ramkW 720, x 600, y
        // 270 and scale 800/720, about 1.11.
        float frameAspectRatio = (float)_msgStyle.normal.background.width / _msgStyle.normal.background.height;
        float ramkW;
        float ramkH;

        if (Screen.width < Screen.height)
        {
            ramkW = (int)(Screen.width * 0.5f);
            ramkH = (int)(ramkW / frameAspectRatio);
        }
        else
        {
            ramkH = (int)(Screen.height * 0.5f);
            ramkW = (int)(ramkH * frameAspectRatio);
        }
        float x = (Screen.width - ramkW) / 2.0f;
        float y = (Screen.height - ramkH) / 2.0f;
        scale = _msgStyle.normal.background.width / ramkW; //proporcja orginal/skala
        MESSAGE_IND = new Rect(x, y, ramkW, ramkH);
        // Padding on all four sides is a fixed fraction of the box height, left and right
        // included, so text stays inside the frame at any resolution.
        _msgStyle.padding.top = (int)(ramkH * 0.336);
        _msgStyle.padding.bottom = (int)(ramkH * 0.2536);
        _msgStyle.padding.left = (int)(ramkH * 0.126);
        _msgStyle.padding.right = (int)(ramkH * 0.126);


        // Font size follows only the screen height, e.g. 1080/40 gives 27.
        _msgStyle.fontSize = Screen.height / 40;

        // Button size is a quarter of the texture, shrunk by the same factor as the frame. In the
        // two-button layout the box width minus both buttons is split into three equal gaps: with
        // box x 600, width 720 and btnW 90, BTN_11 starts at 780 and BTN_12 at 1050, leaving 180
        // on each side and between. All buttons sit 0.7 of the box height down.
        float btnW = 0.25f * _btnSmall.width / scale;
        float btnH = 0.25f * _btnSmall.height / scale;
        BTN_11 = new Rect(MESSAGE_IND.x + (MESSAGE_IND.width - 2.0f * btnW) / 3.0f, MESSAGE_IND.y + (int)(MESSAGE_IND.height * 0.7), btnW, btnH);
        BTN_12 = new Rect(MESSAGE_IND.x + MESSAGE_IND.width - btnW - (MESSAGE_IND.width - 2.0f * btnW) / 3.0f, MESSAGE_IND.y + (int)(MESSAGE_IND.height * 0.7), btnW, btnH);
        BTN_1 = new Rect(MESSAGE_IND.x + (MESSAGE_IND.width - btnW) / 2.0f, MESSAGE_IND.y + (int)(MESSAGE_IND.height * 0.7), btnW, btnH);
    }


    void Update()
    {
        // While the delay runs, any press is dropped, so a click made right after
        // initMessageSystem is not taken as a button press.
        if (delayCount > 0)
        {
            delayCount -= Time.deltaTime;
            _cachedMouseButtonDown = false;
        }
        else
        {
            _cachedMouseButtonDown = Input.GetMouseButtonDown(0);
            _cachedMousePosition = Input.mousePosition;
        }
    }

    void OnGUI()
    {

        // A lower depth draws on top, so this GUI appears above GUI left at the default depth of
        // 0.
        GUI.depth = -1;

        if (_ActiveMessage != null)
        {
            GUI.Box(MESSAGE_IND, _ActiveMessage, _msgStyle);

            // Buttons are drawn and hit-tested only when a callback is set; a timed message
            // without one shows just the box.
            if (_ActiveMessageonClick != null)
            {
                // Input.mousePosition counts y from the bottom of the screen and GUI rectangles
                // from the top, so y is flipped before the hit test.
                Vector2 msp = new Vector2(_cachedMousePosition.x, Screen.height - _cachedMousePosition.y);

                // A second button ID, set only by the five-argument showMessage, selects the
                // two-button layout.
                if (_additionalMessageButtonID != null)
                {
                    GUI.DrawTexture(BTN_11, _btnSmall);
                    GUI.DrawTexture(BTN_12, _btnSmall);

                    GUI.Label(BTN_TXT_11, AndroidStringsReader.GetString(_messageButtonID), _btnStyle);
                    GUI.Label(BTN_TXT_12, AndroidStringsReader.GetString(_additionalMessageButtonID), _btnStyle);

                    if (_cachedMouseButtonDown)
                    {
                        if (BTN_11.Contains(msp))
                        {
                            // State is cleared before the callback runs, so a callback that calls
                            // showMessage keeps its new message instead of having it wiped
                            // afterwards.
                            _ActiveMessage = null;
                            ButtonOKClicked tempOnClick = _ActiveMessageonClick;
                            _ActiveMessageonClick = null;
                            tempOnClick();
                        }
                    }
                    if (_cachedMouseButtonDown)
                    {
                        if (BTN_12.Contains(msp))
                        {
                            // The second button closes the message through the additional
                            // callback; _ActiveMessageonClick keeps its value.
                            _ActiveMessage = null;
                            ButtonOKClicked tempOnClick = _ActiveMessageAdditionalonClick;
                            _ActiveMessageAdditionalonClick = null;
                            tempOnClick();
                        }
                    }
                }
                else
                {
                    GUI.DrawTexture(BTN_1, _btnSmall);

                    GUI.Label(BTN_TXT_1, AndroidStringsReader.GetString(_messageButtonID), _btnStyle);

                    if (_cachedMouseButtonDown)
                    {
                        if (BTN_1.Contains(msp))
                        {
                            _ActiveMessage = null;
                            ButtonOKClicked tempOnClick = _ActiveMessageonClick;
                            _ActiveMessageonClick = null;
                            tempOnClick();
                        }
                    }
                }
            }
        }

        // OnGUI can run several times per frame for different GUI events; clearing here stops the
        // same click from firing a button twice.
        _cachedMouseButtonDown = false;

    }


    /// <summary>
    /// Ratio of frame texture width to on-screen box width, as set by initMessageSystem; 0 before
    /// that.
    /// </summary>
    public float getScale()
    {
        return scale;
    }

    /// <summary>
    /// Replaces any current message. The coroutine is stopped first so an earlier timed message
    /// cannot clear this one. With a null callback a new timer starts and clears the message after
    /// MainConsts.MESSAGE_TIME seconds.
    /// </summary>
    public virtual void showMessage(string aTxt, ButtonOKClicked onClick, string btnID)
    {
        _cachedMouseButtonDown = false;
        StopCoroutine("controlMessage");
        _messageButtonID = btnID;
        _ActiveMessage = aTxt;
        _ActiveMessageonClick = onClick;
        _additionalMessageButtonID = null;
        _ActiveMessageAdditionalonClick = null;
        calcRects();
        if (onClick == null)
        {
            StartCoroutine("controlMessage");
        }
    }

    /// <summary>
    /// Like the three-argument overload but with a second button and callback; buttons still appear
    /// only when onClick is set.
    /// </summary>
    public virtual void showMessage(string aTxt, ButtonOKClicked onClick, ButtonOKClicked onAddClick, string btnID, string btnAddID)
    {
        _cachedMouseButtonDown = false;
        StopCoroutine("controlMessage");
        _messageButtonID = btnID;
        _ActiveMessage = aTxt;
        _ActiveMessageonClick = onClick;
        _additionalMessageButtonID = btnAddID;
        _ActiveMessageAdditionalonClick = onAddClick;
        calcRects();
        if (onClick == null)
        {
            StartCoroutine("controlMessage");
        }
    }

    /// <summary>
    /// Single-button message whose label uses the "btn_close" string ID.
    /// </summary>
    public void showMessage(string aTxt, ButtonOKClicked onClick)
    {
        showMessage(aTxt, onClick, "btn_close");

    }

    /// <summary>
    /// Timed close for messages shown without a callback.
    /// </summary>
    IEnumerator controlMessage()
    {

        yield return new WaitForSeconds(MainConsts.MESSAGE_TIME);
        _ActiveMessage = null;
        _ActiveMessageonClick = null;
    }

    /// <summary>
    /// Centres each button's localized text inside its button rectangle, measuring it with the
    /// button style. Example: a 90-wide button at x 780 and a 50-wide text put the label at x 800.
    /// This needs the BTN_ rectangles from initMessageSystem and the button IDs already set.
    /// </summary>
    void calcRects()
    {
        if (_messageButtonID != null && _additionalMessageButtonID != null)
        {
            Vector2 t1 = _btnStyle.CalcSize(new GUIContent(AndroidStringsReader.GetString(_messageButtonID)));
            BTN_TXT_11 = new Rect(BTN_11.x + (BTN_11.width - t1.x) / 2, BTN_11.y + (BTN_11.height - t1.y) / 2, t1.x, t1.y);
            Vector2 t2 = _btnStyle.CalcSize(new GUIContent(AndroidStringsReader.GetString(_additionalMessageButtonID)));
            BTN_TXT_12 = new Rect(BTN_12.x + (BTN_12.width - t2.x) / 2, BTN_12.y + (BTN_12.height - t2.y) / 2, t2.x, t2.y);
        }
        else
            if (_messageButtonID != null)
        {

            Vector2 t1 = _btnStyle.CalcSize(new GUIContent(AndroidStringsReader.GetString(_messageButtonID)));
            BTN_TXT_1 = new Rect(BTN_1.x + (BTN_1.width - t1.x) / 2, BTN_1.y + (BTN_1.height - t1.y) / 2, t1.x, t1.y);
        }
    }
    public Rect theRect()
    {
        return MESSAGE_IND;
    }
    public string getActiveMessage()
    {
        return _ActiveMessage;
    }
}
