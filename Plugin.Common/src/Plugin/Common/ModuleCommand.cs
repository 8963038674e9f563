using System;
using System.ComponentModel.Composition;
using Plugin.Common.Interfaces;

namespace Plugin.Common
{
    /////////////////////////////ModuleCommand////////////////////////////
    public class ModuleCommand<InType, OutType> : ICommand
    {
        private Func<InType, OutType> _paramAction;
        
        public ModuleCommand(Func<InType, OutType> paramAction_)
        {
            this._paramAction = paramAction_;
        }
        /// <summary>
        /// 按参数执行命令操作
        /// </summary>
        public OutType Execute(InType param_)
        {
            if (_paramAction != null)
            {
                return _paramAction(param_);
            }
            return default(OutType);
        }

       
    }

    public class ModuleCommand<InType1, InType2, OutType> : ICommand
    {
        private Func<InType1, InType2, OutType> _paramAction;

        public ModuleCommand(Func<InType1, InType2, OutType> paramAction_)
        {
            this._paramAction = paramAction_;
        }

        public OutType Execute(InType1 param1_, InType2 param2_)
        {
            if (_paramAction != null)
                return _paramAction(param1_, param2_);
            return default(OutType);
        }
    }

    public class ModuleCommand<InType1, InType2, InType3, OutType> : ICommand
    {
        private Func<InType1, InType2, InType3, OutType> _paramAction;

        public ModuleCommand(Func<InType1, InType2, InType3, OutType> paramAction_)
        {
            this._paramAction = paramAction_;
        }

        public OutType Execute(InType1 param1_, InType2 param2_, InType3 param3_)
        {
            if (_paramAction != null)
                return _paramAction(param1_,param2_,param3_);
            return default(OutType);
        }
    }

    public class ModuleCommand<InType1, InType2, InType3, InType4, OutType> : ICommand
    {
        private Func<InType1, InType2, InType3, InType4, OutType> _paramAction;

        public ModuleCommand(Func<InType1, InType2, InType3, InType4, OutType> paramAction_)
        {
            this._paramAction = paramAction_;
        }

        public OutType Execute(InType1 param1_, InType2 param2_, InType3 param3_, InType4 param4_)
        {
            if (_paramAction != null)
                return _paramAction(param1_, param2_, param3_,param4_);
            return default(OutType);
        }
    }

    public class ModuleCommand<OutType> : ICommand
    {
        private Func<OutType> _action;
        public ModuleCommand(Func<OutType> action_)
        {
            this._action = action_;

        }

        public OutType Execute()
        {
            if (_action != null)
                return _action();
            return default(OutType);
        }
    }
}
