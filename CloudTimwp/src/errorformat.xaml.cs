/*
 * Shows one draggable error window at a time: the private constructor forces callers through
 * getErrorWindow, which reuses the stored instance until the window closes. Closing clears that
 * instance, because a closed WPF window cannot be shown again, so the next request builds a fresh
 * one. Hovering the grid fades borderOP in, leaving fades it out, and clicks on the grid or the
 * button close the window.
 */
namespace CloudTimwp {
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media.Animation;
  
  /// <summary>
  /// ErrorFormat.xaml 的交互逻辑
  /// </summary>
  public partial class ErrorFormat : Window {
    
    private static ErrorFormat errWindow;
    
    public System.Windows.Controls.Label LabelError;
    
    private ErrorFormat() {
      this.InitializeComponent();
      // Exposes the named label from the markup so other code can set the error text.
      LabelError = labelError;
    }
    
    public static ErrorFormat getErrorWindow() {
      if ((errWindow == null)) {
        errWindow = new ErrorFormat();
      }
      return errWindow;
    }
    
    private void Window_Closed(object sender, EventArgs e) {
      Close();
      errWindow = null;
    }
    
    private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
      if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed) {
        DragMove();
      }
    }
    
    private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      Close();
    }
    
    private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      Close();
    }
    
    private void Grid_MouseEnter(object sender, MouseEventArgs e) {
      DoubleAnimation da1 = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(0.2)));
      borderOP.BeginAnimation(OpacityProperty, da1);
    }
    
    private void Grid_MouseLeave(object sender, MouseEventArgs e) {
      DoubleAnimation da1 = new DoubleAnimation(0.5, 0.0, new Duration(TimeSpan.FromSeconds(0.2)));
      borderOP.BeginAnimation(OpacityProperty, da1);
    }
    
    private void btnYes_Click(object sender, RoutedEventArgs e) {
      Close();
    }
  }
}
