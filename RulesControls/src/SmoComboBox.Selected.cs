namespace RulesControls
{
    public abstract partial class SmoComboBox<T, P>
    {
        /// <summary>
        /// The chosen item, null when nothing is chosen.
        /// </summary>
        public T Selected
        {
            get
            {
                return SelectedItem as T;
            }
        }
    }
}
