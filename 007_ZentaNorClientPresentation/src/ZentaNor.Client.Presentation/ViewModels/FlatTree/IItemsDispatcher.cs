/*
 * Exposes a settable WPF Dispatcher and a method that takes an action which modifies the items.
 */
using System;
using System.Windows.Threading;

namespace ZentaNor.Client.Presentation.ViewModels.FlatTree
{
    public interface IItemsDispatcher
    {
        void ModifyItemsCollection(Action modifyAction);

        Dispatcher ItemsDispatcher { get; set; }
    }
}
