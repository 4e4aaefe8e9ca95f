// Stand-in for the host framework's functions manager: the brick registered at the user functions path and
// its message dialog box, which writes the messages to the console and answers the dialog's first button.
// See shared/DESIGN.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DD.FM
{
    /// <summary>
    /// A button of a message dialog.
    /// </summary>
    public enum MsgBt
    {
        Ok,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// Settings of a message dialog: its title and buttons.
    /// </summary>
    public class MsgConf
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MsgConf"/> class.
        /// </summary>
        public MsgConf(string title, params MsgBt[] buttons)
        {
            Title = title;
            Buttons = buttons;
        }

        /// <summary>
        /// Title of the dialog.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Buttons of the dialog, in order.
        /// </summary>
        public IList<MsgBt> Buttons { get; }
    }

    /// <summary>
    /// The user functions of the host.
    /// </summary>
    public class FunctionsProvider
    {
        /// <summary>
        /// Shows the dialog on the console and answers its first button.
        /// </summary>
        public MsgBt DisplayMessageDialogBox(MsgConf msgSettings, List<string> messagesList)
        {
            Console.WriteLine("[" + msgSettings.Title + "]");
            foreach (string message in messagesList)
            {
                Console.WriteLine(message);
            }
            Console.WriteLine(string.Join(" ", msgSettings.Buttons.Select(button => "<" + button + ">")));
            return msgSettings.Buttons[0];
        }
    }
}

namespace DD.FM.Architecture
{
    /// <summary>
    /// The functions manager brick.
    /// </summary>
    public class FunctionsManagerBrick
    {
        /// <summary>
        /// Its user functions.
        /// </summary>
        public FunctionsProvider functionsProvider = new FunctionsProvider();
    }
}
