using System.Collections.Generic;
using DD.FM.Architecture;
using ArchitectureLayer.Architecture;
using DD.FM;

namespace ATV212SystemServices.Common
{
    /// <summary>
    /// Shows dialogs through the functions manager brick, so callers need only a kernel to reach
    /// it.
    /// </summary>
    public class CommonMessageBox
    {
        /// <summary>
        /// Full path to the Function Manager Brick.
        /// </summary>
        private const string cFunctionManagerBrickPath = "ATV212#FunctionModule#FunctionModule.DD.UserFunctions";

        /// <summary>
        /// Common functionality for dialog box.
        /// </summary>
        /// <param name="msgSettings">Setting of message.</param>
        /// <param name="messagesList">Message that appears in the dialog box.</param>
        /// <param name="kernel">kernel.</param>
        public static DD.FM.MsgBt ShowModal(DD.FM.MsgConf msgSettings, List<string> messagesList, IKernel kernel)
        {
            // The brick is looked up by path on every call. The button the user pressed is
            // returned to the caller.
            return kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(cFunctionManagerBrickPath).functionsProvider.DisplayMessageDialogBox(msgSettings, messagesList);
        }
    }
}
