/*
 * Wraps a delegate taking zero to four arguments so it can be handed around as an ICommand and run
 * later through a typed Execute. Each class stores the delegate given to its constructor, and
 * Execute forwards the arguments to it and returns its result unchanged. A null delegate is
 * allowed: Execute then returns default(OutType), which is null for reference types and zero or
 * false for value types, so a caller cannot tell that case from a delegate that returned the same
 * value.
 */
using System;
using System.ComponentModel.Composition;
using Plugin.Common.Interfaces;

namespace Plugin.Common
{
    /////////////////////////////ModuleCommand////////////////////////////
    public class ModuleCommand<InType, OutType> : ICommand
    {
        /// <summary>
        /// Set only by the constructor and may be null.
        /// </summary>
        private Func<InType, OutType> _paramAction;
        
        public ModuleCommand(Func<InType, OutType> paramAction)
        {
            this._paramAction = paramAction;
        }
        /// <summary>
        /// 按参数执行命令操作
        /// </summary>
        public OutType Execute(InType param)
        {
            if (_paramAction != null)
            {
                return _paramAction(param);
            }
            // For example, a ModuleCommand<string, int> built with null returns 0 here instead of
            // throwing.
            return default(OutType);
        }

       
    }

    public class ModuleCommand<InType1, InType2, OutType> : ICommand
    {
        private Func<InType1, InType2, OutType> _paramAction;

        public ModuleCommand(Func<InType1, InType2, OutType> paramAction)
        {
            this._paramAction = paramAction;
        }

        public OutType Execute(InType1 param1, InType2 param2)
        {
            if (_paramAction != null)
                return _paramAction(param1, param2);
            return default(OutType);
        }
    }

    public class ModuleCommand<InType1, InType2, InType3, OutType> : ICommand
    {
        private Func<InType1, InType2, InType3, OutType> _paramAction;

        public ModuleCommand(Func<InType1, InType2, InType3, OutType> paramAction)
        {
            this._paramAction = paramAction;
        }

        public OutType Execute(InType1 param1, InType2 param2, InType3 param3)
        {
            if (_paramAction != null)
                return _paramAction(param1,param2,param3);
            return default(OutType);
        }
    }

    public class ModuleCommand<InType1, InType2, InType3, InType4, OutType> : ICommand
    {
        private Func<InType1, InType2, InType3, InType4, OutType> _paramAction;

        public ModuleCommand(Func<InType1, InType2, InType3, InType4, OutType> paramAction)
        {
            this._paramAction = paramAction;
        }

        public OutType Execute(InType1 param1, InType2 param2, InType3 param3, InType4 param4)
        {
            if (_paramAction != null)
                return _paramAction(param1, param2, param3,param4);
            return default(OutType);
        }
    }

    public class ModuleCommand<OutType> : ICommand
    {
        private Func<OutType> _action;
        public ModuleCommand(Func<OutType> action)
        {
            this._action = action;

        }

        public OutType Execute()
        {
            if (_action != null)
                return _action();
            return default(OutType);
        }
    }
}
