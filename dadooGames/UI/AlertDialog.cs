namespace dadooGames.UI
{
    /// <summary>
    /// A message with the label of the button that dismisses it.
    /// </summary>
    public class AlertDialog : TextDialog
    {
        public ImageLabel AcceptLabel { get; set; }

        public override void PerformLayout()
        {
            Labels.Clear();
            if (AcceptLabel != null)
                Labels.Add(AcceptLabel);
            base.PerformLayout();
        }
    }
}
