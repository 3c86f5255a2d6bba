/*
 * Builds a small text-entry window entirely in code, as a three-row grid holding a prompt, a text
 * box prefilled with a default value, and OK/Cancel buttons. The buttons set DialogResult to true
 * or false and then close the window. InputText reads the text box directly, so it returns
 * whatever is typed at the moment it is read.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelnoVo
{
    public class InputDialog : Window
    {
        /// <summary>
        /// Created in the constructor and read by InputText; it is the only control kept as a field
        /// after construction.
        /// </summary>
        private TextBox textBox;

        public string InputText => textBox.Text;

        public InputDialog(string title, string prompt)
        {
            Title = title;
            Width = 400;
            Height = 150;
            ResizeMode = ResizeMode.NoResize;

            var grid = new Grid { Margin = new Thickness(10) };
            
            // Three auto-sized rows, top to bottom: prompt, input, buttons; the Grid.SetRow
            // indexes below must match this order.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var promptLabel = new TextBlock
            {
                Text = prompt,
                Margin = new Thickness(0, 0, 0, 10)
            };
            Grid.SetRow(promptLabel, 0);

            textBox = new TextBox
            {
                Text = "https://", // Varsayılan değer
                Margin = new Thickness(0, 0, 0, 10)
            };
            Grid.SetRow(textBox, 1);

            var buttonPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Grid.SetRow(buttonPanel, 2);

            // IsDefault makes Enter activate this button, so pressing Enter confirms with
            // DialogResult true.
            var okButton = new Button
            {
                Content = "Tamam",
                Width = 75,
                Height = 25,
                Margin = new Thickness(0, 0, 10, 0),
                IsDefault = true
            };
            okButton.Click += (s, e) => { DialogResult = true; Close(); };

            // IsCancel makes Escape activate this button, which ends with DialogResult false.
            var cancelButton = new Button
            {
                Content = "İptal",
                Width = 75,
                Height = 25,
                IsCancel = true
            };
            cancelButton.Click += (s, e) => { DialogResult = false; Close(); };

            buttonPanel.Children.Add(okButton);
            buttonPanel.Children.Add(cancelButton);

            grid.Children.Add(promptLabel);
            grid.Children.Add(textBox);
            grid.Children.Add(buttonPanel);

            Content = grid;
        }
    }
}
