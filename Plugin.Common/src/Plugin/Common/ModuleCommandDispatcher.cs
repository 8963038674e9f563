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

        public void Register(string key_, ICommand command_)
        {
            // Dictionary.Add throws ArgumentException for a duplicate key and
            // ArgumentNullException for a null one, so an existing command is never silently
            // replaced.
            _commands.Add(key_, command_);
        }

        public OutType Execute<OutType>(string key_)
        {
            if (CanExecute(key_))
            {
              // Throws InvalidCastException if this key holds any other command type, e.g. one
              // that takes an input parameter.
              var c = (ModuleCommand<OutType>)_commands[key_];
                return c.Execute();
            }
            // Unregistered key: the caller cannot tell this apart from a command that returned the
            // default value.
            return default(OutType);
        }

        public OutType Execute<InType, OutType>(string key_, InType params_)
        {
            if (CanExecute(key_))
            {
              var c = (ModuleCommand<InType, OutType>)_commands[key_];
              return c.Execute(params_);
            }
            return default(OutType);
        }

        public OutType Execute<InType1, InType2, OutType>(string key_, InType1 params_, InType2 params2_)
        {
            if (CanExecute(key_))
            {
              var c = (ModuleCommand<InType1, InType2, OutType>)_commands[key_];
              return c.Execute(params_, params2_);
            }
            return default(OutType);
        }

        public OutType Execute<InType1, InType2, InType3, OutType>(string key_, InType1 params_, InType2 params2_, InType3 params3_)
        {
            if (CanExecute(key_))
            {
              var c = (ModuleCommand<InType1, InType2, InType3, OutType>)_commands[key_];
              return c.Execute(params_, params2_, params3_);
            }
            return default(OutType);
        }


        public OutType Execute<InType1, InType2, InType3, InType4, OutType>(string key_, InType1 params_, InType2 params2_, InType3 params3_, InType4 params4_)
        {
            if (CanExecute(key_))
            {
              var c = (ModuleCommand<InType1, InType2, InType3, InType4, OutType>)_commands[key_];
              return c.Execute(params_, params2_, params3_, params4_);
            }
            return default(OutType);
        }

        /// <summary>
        /// Checks only that the key is registered, not that the command fits a given Execute
        /// overload; a null key throws.
        /// </summary>
        public bool CanExecute(string key_)
        {
            return (_commands.ContainsKey(key_));
        }
    }
}
