/*
 * Three row types built on Readout: Control pairs a slider with an editable number field,
 * CustomReadout leaves its drawing to a draw event, and PopupReadout opens a menu of string
 * options. Each is drawn by calling Draw with its row rectangle on every GUI event, and each
 * raises its own events when the user changes the value. Control keeps its number in curValue and
 * rewrites the inherited value text from that number after every change.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class Control : Readout
{
    public float minValue;
    public float maxValue = 100;
    public float curValue = 50;


    public Control(string contentPath, string title, float curValue): base(contentPath, title, string.Empty)
    {
        this.curValue = curValue;

        UpdateValueString();
        
        readoutNum = nextReadoutNum++;
    }

    private void UpdateValueString()
    {
        value = TextUtils.Format(curValue);
    }

    public override void Draw(Rect bounds)
    {
        if (!hadFocus) DoUpdate();  // not while the value is being typed
        if (!string.IsNullOrEmpty(backgroundStyle))
            GUI.Box(bounds, string.Empty, GUI.skin.GetStyle(backgroundStyle));
        
        Rect titleBounds = bounds;
        // The title sits in a 19-pixel strip that ends one pixel above the bottom edge, 40 pixels
        // narrower so it stays clear of the value field.
        titleBounds.yMin = titleBounds.yMax - 20;
        titleBounds.height = 19;
        titleBounds.width -= 40;
        GUI.Box(titleBounds, title, GUI.skin.GetStyle("label"));

        
        // The slider is inset 16 pixels on each side, plus 40 more on the right for the value
        // field: for a row at x 0 that is 300 wide, the slider spans 16 to 244 and the field spans
        // 244 to 296.
        Rect sliderBounds = new Rect(bounds.xMin + 16, bounds.yMin + 8, bounds.width - 32 - 40, 24);

        float newVal = GUI.HorizontalSlider(sliderBounds, curValue, minValue, maxValue);
        if (newVal != curValue)
        {
            valueChanged = true;
            curValue = newVal;
            UpdateValueString();
            OnChanged(EventArgs.Empty);
        }
        
        Rect valueBounds = sliderBounds;
        valueBounds.xMin = sliderBounds.xMax;
        valueBounds.xMax = bounds.xMax - 4;
        valueBounds.yMin = bounds.yMin;
        valueBounds.yMax = bounds.yMax;
        // The name lets the field's focus be tested after it is drawn; it matches across events
        // only while the same controls are drawn in the same order.
        var controlName = "ValueFld" + GUIUtility.GetControlID(FocusType.Keyboard);
        GUI.SetNextControlName(controlName);
        value = GUI.TextField(valueBounds, value, GUI.skin.GetStyle("Text"));

        bool hasFocus = GUI.GetNameOfFocusedControl() == controlName; 
        // A newline or 0x03 character commits the text and drops focus; losing focus any other way
        // commits once, when the next draw sees that focus has gone.
        if (hasFocus && Event.current.type == EventType.KeyDown)
        {
            if (Event.current.character == '\n' ||
                Event.current.character == (char) 0x03)
            {
                Commit();
                GUI.FocusControl(string.Empty);
            }
        }
        else if (hadFocus && !hasFocus)
        {
            Commit();
        }

        hadFocus = hasFocus;

        CheckMouseOver(bounds);

        // A slider drag raises Changed on every move but raises ChangeComplete only once the left
        // mouse button is up.
        if (valueChanged && !Input.GetMouseButton(0))
        {
            OnChangeComplete(EventArgs.Empty);
            valueChanged = false;
        }
    }

    private void Commit()
    {
        float typed;
        if (float.TryParse(value, out typed)) curValue = typed;  // text that isn't a number keeps the value
        // Changed is raised even when parsing fails, with the text reset to the unchanged number.
        valueChanged = true;
        UpdateValueString();
        OnChanged(EventArgs.Empty);
    }

    public event EventHandler Changed;
    public event EventHandler ChangeComplete;

    private static int nextReadoutNum = 0;
    private int readoutNum;
    private bool hadFocus = false;

    protected bool valueChanged = false;

    virtual protected void OnChanged(EventArgs eventArgs)
    {
        if (Changed != null) Changed(this, eventArgs);
    }

    virtual protected void OnChangeComplete(EventArgs eventArgs)
    {
        if (ChangeComplete != null) ChangeComplete(this, eventArgs);
    }
}

public class DrawArgs : EventArgs
{
    public Rect bounds = new Rect();

    public DrawArgs(Rect r)
    {
        bounds = r;
    }
}

public class CustomReadout : Readout
{
    public float height = 40;
    public bool standardBackground = true;
    
    public CustomReadout(string contentPath, string title = "Untitled", string value = ""): base(contentPath, title, value)
    {
    }
    
    public override void Draw(Rect bounds)
    {
        // Here the base row is drawn first, including its update event and mouse tracking, and the
        // draw handler paints over it.
        if (standardBackground)
        {
            base.Draw(bounds);

            if (draw != null) draw(this, new DrawArgs(bounds));
            
            return;
        }
        
        // Otherwise the handler draws everything, between the update event and mouse tracking.
        DoUpdate();

        // The draw handler does the dirty work here.
        
        if (draw != null) draw(this, new DrawArgs(bounds));

        CheckMouseOver(bounds);
    }

    public override float Height
    {
        get { return height; }
    }
    
    public event EventHandler<DrawArgs> draw;
}

public class PopupReadout : Readout
{
    public string[] options;
    public int selectedItemIndex;
    
    /// <summary>
    /// A negative index starts with an empty value and a "Select..." button; any other index must
    /// lie within options.
    /// </summary>
    public PopupReadout(string contentPath, string title, string[] options, int curItemIndex): 
        base(contentPath, title, curItemIndex >= 0 ? options[curItemIndex] : string.Empty)
    {
        this.options = options;
        this.selectedItemIndex = curItemIndex;
    }
    
    public override void Draw(Rect bounds)
    {
        if (options == null)
        {
            Debug.LogError("PopupReadout.options not set!");
            return;
        }

        if (!string.IsNullOrEmpty(backgroundStyle))
            GUI.Box(bounds, string.Empty, GUI.skin.GetStyle(backgroundStyle));

        GUIContent titleContent = new GUIContent(title + ":");
        GUIStyle labelLeftStyle = GUI.skin.GetStyle("Label Left");
        Rect titleBounds = bounds;
        titleBounds.width = labelLeftStyle.CalcSize(titleContent).x;
        titleBounds.x += 6;
        GUI.Box(titleBounds, titleContent, labelLeftStyle);

        float height = 24;
        // The menu button spans from 6 pixels past the title to 6 pixels before the right edge, 24
        // pixels high and centred vertically.
        float width = bounds.xMax - 6 - titleBounds.xMax - 6;
        
        Rect menuBounds = new Rect(titleBounds.xMax + 6, 
            bounds.center.y - height / 2, 
            width, 
            height);

        string curLabel = "Select...";
        if (selectedItemIndex >= 0) curLabel = options[selectedItemIndex];

        if (GUI.Button(menuBounds, curLabel,  GUI.skin.GetStyle("Popup Button")))
        {
            // The chosen index comes back through ChoiceChosen.
            GUIMenu.Show(GUIUtils.LocalToGlobal(bounds.center), 
                options, selectedItemIndex, ChoiceChosen);
        }
    }

    private void ChoiceChosen(int newChoice)
    {
        if (newChoice < 0) return;  // Return pressed with nothing picked
        this.selectedItemIndex = newChoice;
        this.value = options[newChoice];
        OnChanged(EventArgs.Empty);
    }

    public event EventHandler Changed;
    
    virtual protected void OnChanged(EventArgs eventArgs)
    {
        if (Changed != null) Changed(this, eventArgs);
    }
}
