namespace dadooGames.UI
{
    /// <summary>
    /// A question with the labels of the buttons that accept and cancel it, in that order.
    /// </summary>
    public class ConfirmDialog : TextDialog
    {
        public ImageLabel AcceptLabel { get; set; }

        public ImageLabel CancelLabel { get; set; }

        public override void PerformLayout()
        {
            Labels.Clear();
            if (AcceptLabel != null)
                Labels.Add(AcceptLabel);
            if (CancelLabel != null)
                Labels.Add(CancelLabel);
            base.PerformLayout();
        }
    }
}
