/*
 * Turns a remote command string into commands, runs them one after another and packs the resulting
 * display state into bytes. Parse takes the text after "/commands:", splits it on character 0x1C
 * and parses each piece as name(arg,arg). Execute hands each command to
 * MainClass.ExecuteRemoteCommand together with success and failure events, which
 * MainClass_OnCommandExecuted sets. It waits on those events and on the display's error and input
 * events, then saves Display.CurrentState. GetExecutionResult serializes whatever the last Execute
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using static BravaTro.Display;

namespace BravaTro.Utils
{
    /// <summary>
    /// The Success flag decides which of the two events the handler sets.
    /// </summary>
    public class CommandExecutionEventArgs : EventArgs
    {
        public System.Threading.AutoResetEvent SuccessEvent;
        public System.Threading.AutoResetEvent FailureEvent;
        public bool Success = false;
    }

    public class RemoteCommand
    {
        public string Command { get; private set; }
        public Queue<string> Arguments { get; private set; }
        /// <summary>
        /// For example, "Print(1, 2)" gives Command "Print" and the argument queue "1","2". Spaces
        /// and ")" are removed from the arguments, and text after a second '(' is ignored. It
        /// returns false for null or empty input and when parsing throws: "(((" splits into
        /// nothing, so indexing [0] throws. The result is set even when false is returned.
        /// </summary>
        public static bool TryParse(string input, out RemoteCommand result)
        {
            result = new RemoteCommand();
            result.Command = "";
            result.Arguments = new Queue<string>();

            if (String.IsNullOrEmpty(input)) return false;

            try
            {
                var commandNameSeparator = new[] { '(' };
                string[] commandNameArguments = input.Split(commandNameSeparator, StringSplitOptions.RemoveEmptyEntries);
                result.Command = commandNameArguments[0];
                if (commandNameArguments.Length == 1) return true;

                string rawArguments = commandNameArguments[1].Replace(")", "").Replace(" ", "");
                var argumentsSeparator = new[] { ',' };
                string[] arguments = rawArguments.Split(argumentsSeparator, StringSplitOptions.RemoveEmptyEntries);
                result.Arguments = new Queue<string>(arguments);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }

    public class CommandParser
    {
        private DisplayState _lastDisplayState;
        public CommandParser() { }

        public IEnumerable<RemoteCommand> Parse(string commands)
        {
            string delimiter = "/commands:";
            int delimiterIndex = commands.IndexOf(delimiter, StringComparison.CurrentCultureIgnoreCase);
            if (delimiterIndex == -1) return Enumerable.Empty<RemoteCommand>();

            // Everything up to and including the marker is dropped; the marker is found
            // case-insensitively under the current culture. For example, "x/commands:A(1)" plus
            // 0x1C plus "B" gives "A(1)" and "B".
            commands = commands.Remove(0, delimiterIndex + delimiter.Length);
            char[] commandLineSeparator = { Convert.ToChar(0x1C) };
            var rawCommands = commands.Split(commandLineSeparator, StringSplitOptions.RemoveEmptyEntries);

            List<RemoteCommand> remoteCommands = new List<RemoteCommand>();
            foreach (string rawCommand in rawCommands)
            {
                RemoteCommand result;
                // Pieces that fail to parse are skipped without notice.
                if (RemoteCommand.TryParse(rawCommand, out result))
                {
                    remoteCommands.Add(result);
                }
            }

            return remoteCommands;
        }

        public static System.Threading.AutoResetEvent DisplayUpdateEvent = new System.Threading.AutoResetEvent(false);
        
        public void Execute(IEnumerable<RemoteCommand> commands)
        {
            foreach (var command in commands)
            {
                var successEvent = new System.Threading.AutoResetEvent(false);
                var failureEvent = new System.Threading.AutoResetEvent(false);
                var errorEvent = DisplayTypes.ErrorEvent;
                var userInputRequiredEvent = DisplayTypes.UserInputRequiredEvent;

                List<System.Threading.AutoResetEvent> waitEvents = new List<System.Threading.AutoResetEvent>
                {
                    successEvent,
                    failureEvent
                };

                // Only the success and failure events go to the command. The other two are added
                // afterwards, so the WaitAny indices are 0 success, 1 failure, 2 error and 3 input
                // required.
                MainClass.ExecuteRemoteCommand(command, waitEvents.ToArray());
                waitEvents.Add(errorEvent);
                waitEvents.Add(userInputRequiredEvent);
                // Has no timeout, so it blocks until one of the four events is set.
                int eventIndex = System.Threading.WaitHandle.WaitAny(waitEvents.ToArray());

                // An index of 0 or 3 moves on to the next command, while 1 or 2 abandons the
                // remaining commands.
                if (eventIndex == 1) break; // failure

                if (eventIndex == 2) break; // error exists
            }

            // Makes up to four waits of 100 ms each. Each wait returns early when the event is
            // set, so the whole wait lasts at most about 400 ms before the display state is saved.
            for (int i = 0; i < 4; i++) DisplayUpdateEvent.WaitOne(100);
            _lastDisplayState = Display.CurrentState;
        }

        /// <summary>
        /// Joins line1 to line4 and then Color with character 0x1C, and encodes the result with
        /// code page 1251.
        /// </summary>
        public byte[] GetExecutionResult()
        {
            string[] resultArray = new string[]
            {
                _lastDisplayState.line1,
                _lastDisplayState.line2,
                _lastDisplayState.line3,
                _lastDisplayState.line4,
                _lastDisplayState.Color
            };
            char delimiter = Convert.ToChar(0x1C);
            string result = String.Join(delimiter.ToString(), resultArray);
            
            return Encoding.GetEncoding(1251).GetBytes(result);
        }

        /// <summary>
        /// Static, so it can be subscribed without a parser instance. It signals whichever event
        /// the arguments carry.
        /// </summary>
        public static void MainClass_OnCommandExecuted(object sender, CommandExecutionEventArgs e)
        {
            if (e.Success)
            {
                e.SuccessEvent.Set();
            }
            else
            {
                e.FailureEvent.Set();
            }
        }
    }
}
