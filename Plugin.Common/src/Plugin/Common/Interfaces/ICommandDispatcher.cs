using System;

namespace Plugin.Common.Interfaces {
    public interface ICommandDispatcher
    {
        void Register(String key_, ICommand command_);

        O Execute<I1, O>(String key_, I1 params_);

        O Execute<I1, I2, O>(String key_, I1 params_, I2 params2_);

        O Execute<I1, I2, I3, O>(String key_, I1 params_, I2 params2_, I3 params3_);

        O Execute<I1, I2, I3, I4, O>(String key_, I1 params_, I2 params2_, I3 params3_, I4 params4_);

        O Execute<O>(String key_);

        Boolean CanExecute(String key_);
    }
}
