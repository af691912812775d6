/*
 * A WPF user control that shows a risk level on one toggle button and steps through four states,
 * one per click. State holds the level, and LabelType picks one of two label sets; a change to
 * either goes through UpdateButtonContent, which sets the button's text and background. A click
 * first advances State, so the content is already redrawn when the bubbling Click event is raised.
 * State 3 clears the label.
 */
namespace Ixnenex.View;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Interaction logic for RiskLevelControl.xaml
/// </summary>
public partial class RiskLevelControl : UserControl
{
    /// <summary>
    /// A bubbling routed event, so parent elements can react to a level change without subscribing
    /// to this control directly.
    /// </summary>
    public static readonly RoutedEvent ClickEvent =
        EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RiskLevelControl));

    public event RoutedEventHandler Click
    {
        add => AddHandler(ClickEvent, value);
        remove => RemoveHandler(ClickEvent, value);
    }

    /// <summary>
    /// Defaults to 0. Every later change, whether from code, a binding or a click, runs
    /// OnStateChanged.
    /// </summary>
    public static readonly DependencyProperty StateProperty =
        DependencyProperty.Register(
            nameof(State),
            typeof(int),
            typeof(RiskLevelControl),
            new PropertyMetadata(0, OnStateChanged));

    public int State
    {
        get { return (int)GetValue(StateProperty); }
        set { SetValue(StateProperty, value); }
    }

    public static readonly DependencyProperty PropertyNameProperty =
        DependencyProperty.Register(
            nameof(PropertyName),
            typeof(string),
            typeof(RiskLevelControl),
            new PropertyMetadata(string.Empty));

    public string PropertyName
    {
        get { return (string)GetValue(PropertyNameProperty); }
        set { SetValue(PropertyNameProperty, value); }
    }

    public static readonly DependencyProperty LabelTypeProperty =
    DependencyProperty.Register(
        nameof(LabelType),
        typeof(LabelType),
        typeof(RiskLevelControl),
        new PropertyMetadata(LabelType.Default, OnLabelTypeChanged));

    public LabelType LabelType
    {
        get { return (LabelType)GetValue(LabelTypeProperty); }
        set { SetValue(LabelTypeProperty, value); }
    }

    public RiskLevelControl()
    {
        InitializeComponent();
        // This call is needed because the change callback does not run for the default value.
        // Without it the button would start with no label or colour.
        UpdateButtonContent();
    }

    private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (RiskLevelControl)d;
        control.UpdateButtonContent();
    }

    private static void OnLabelTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (RiskLevelControl)d;
        control.UpdateButtonContent();
    }

    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The value wraps after 3: for example 3 + 1 = 4, and 4 % 4 = 0. Assigning State runs
            // OnStateChanged, so handlers of Click see the new level.
            State = (State + 1) % 4;

            // A Click esemény kiváltása
            RaiseEvent(new RoutedEventArgs(ClickEvent));
        }
        catch (Exception)
        {
        }
    }

    private void UpdateButtonContent()
    {
        // Values outside 0 to 3 match no case, so the previous label and background stay in place.
        // Each update creates a new brush.
        switch (State)
        {
            case 0:
                toggleButton.Content = LabelType == LabelType.Default ? "Alacsony" : "Standard";
                // Eight hex digits are read as alpha, then red, green and blue, so this background
                // is partly transparent. The six-digit colours below are opaque.
                toggleButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fdf1d894"));
                break;
            case 1:
                toggleButton.Content = LabelType == LabelType.Default ? "Közepes" : "Fokozott";
                toggleButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff8800"));
                break;
            case 2:
                toggleButton.Content = LabelType == LabelType.Default ? "Magas" : "Jelentős";
                toggleButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#9b2226"));
                break;
            case 3:
                // State 3 shows empty text on a transparent background, whatever the LabelType.
                toggleButton.Content = "";
                toggleButton.Background = new SolidColorBrush(Colors.Transparent);
                break;
        }
    }
}

/// <summary>The two label sets of RiskLevelControl.</summary>
public enum LabelType { Default, Alternate }
