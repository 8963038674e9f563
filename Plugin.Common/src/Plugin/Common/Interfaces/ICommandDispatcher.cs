/*
 * Registers commands under string keys and runs them by key with zero to four typed arguments and
 * a typed result; CanExecute lets a caller check a key first.
 */
using System;

namespace Plugin.Common.Interfaces {
    public interface ICommandDispatcher
    {
        void Register(String key, ICommand command);

        O Execute<I1, O>(String key, I1 param);

        O Execute<I1, I2, O>(String key, I1 param1, I2 param2);

        O Execute<I1, I2, I3, O>(String key, I1 param1, I2 param2, I3 param3);

        O Execute<I1, I2, I3, I4, O>(String key, I1 param1, I2 param2, I3 param3, I4 param4);

        O Execute<O>(String key);

        Boolean CanExecute(String key);
    }
}
