/*
 * Writes log messages into a span of a RichTextBox, one line each, coloured by message type
 * (errors red, successes green, the rest black), and scrolls the box to the end. Callable from
 * any thread: the append runs through the span's dispatcher.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PelteDex.Shared;

namespace PelteDex.Core
{
    public class RichTextBoxLogger : ILogProvider
    {
        Span span;
        RichTextBox richTextBox;

        public RichTextBoxLogger(Span span, RichTextBox richTextBox)
        {
            this.span = span;
            this.richTextBox = richTextBox;
        }

        public void Log(string message)
        {
            Log(message, StatusMessage.StatusMessageType.Status);
        }

        public void Log(string message, bool isError)
        {
            Log(message, isError ? StatusMessage.StatusMessageType.Error : StatusMessage.StatusMessageType.Success);
        }

        public void Log(StatusMessage message)
        {
            Log(message.Message, message.MessageType);
        }

        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            span.Dispatcher.Invoke((System.Action)delegate()
            {
                Run run = new Run(message + "\n");
                run.Foreground = messageType == StatusMessage.StatusMessageType.Error ? Brushes.Red
                    : messageType == StatusMessage.StatusMessageType.Success ? Brushes.Green : Brushes.Black;
                span.Inlines.Add(run);
                richTextBox.ScrollToEnd();
            });
        }
    }
}
