/*
 * Keeps a string-keyed table of commands and runs them by key with zero to four typed arguments.
 * Each command is registered once. The caller then uses the Execute overload whose type arguments
 * exactly match the ModuleCommand type the command was created as, because the stored ICommand is
 * cast to that type. A missing key is not an error: Execute returns default(OutType), such as null
 * or 0.
 */
using System.Collections.Generic;
using Plugin.Common.Interfaces;
using Plugin.Common.Localization;
using Plugin.Common.Properties;
using System.Windows.Forms;

namespace Plugin.Common
{
    public class ModuleCommandDispatcher : ICommandDispatcher
    {
        /// <summary>
        /// One command per key; keys are compared ordinally and case-sensitively.
        /// </summary>
        private Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        public void Register(string key, ICommand command)
        {
            // Dictionary.Add throws ArgumentException for a duplicate key and
            // ArgumentNullException for a null one, so an existing command is never silently
            // replaced.
            _commands.Add(key, command);
        }

        public OutType Execute<OutType>(string key)
        {
            if (CanExecute(key))
            {
              // Throws InvalidCastException if this key holds any other command type, e.g. one
              // that takes an input parameter.
              var c = (ModuleCommand<OutType>)_commands[key];
                return c.Execute();
            }
            // Unregistered key: the caller cannot tell this apart from a command that returned the
            // default value.
            return default(OutType);
        }

        public OutType Execute<InType, OutType>(string key, InType param)
        {
            if (CanExecute(key))
            {
              var c = (ModuleCommand<InType, OutType>)_commands[key];
              return c.Execute(param);
            }
            return default(OutType);
        }

        public OutType Execute<InType1, InType2, OutType>(string key, InType1 param1, InType2 param2)
        {
            if (CanExecute(key))
            {
              var c = (ModuleCommand<InType1, InType2, OutType>)_commands[key];
              return c.Execute(param1, param2);
            }
            return default(OutType);
        }

        public OutType Execute<InType1, InType2, InType3, OutType>(string key, InType1 param1, InType2 param2, InType3 param3)
        {
            if (CanExecute(key))
            {
              var c = (ModuleCommand<InType1, InType2, InType3, OutType>)_commands[key];
              return c.Execute(param1, param2, param3);
            }
            return default(OutType);
        }


        public OutType Execute<InType1, InType2, InType3, InType4, OutType>(string key, InType1 param1, InType2 param2, InType3 param3, InType4 param4)
        {
            if (CanExecute(key))
            {
              var c = (ModuleCommand<InType1, InType2, InType3, InType4, OutType>)_commands[key];
              return c.Execute(param1, param2, param3, param4);
            }
            return default(OutType);
        }

        /// <summary>
        /// Checks only that the key is registered, not that the command fits a given Execute
        /// overload; a null key throws.
        /// </summary>
        public bool CanExecute(string key)
        {
            return (_commands.ContainsKey(key));
        }
    }
}
