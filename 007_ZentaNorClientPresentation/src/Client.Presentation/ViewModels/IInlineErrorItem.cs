/*
 * An item that shows an inline error message and has a refresh action which takes a completion
 * callback.
 */
using System;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public interface IInlineErrorItem
    {
        string ErrorMessage { get; set; }
        bool IsRefreshing { get; set; }
        Action<Action> RefreshAction { get; set; }
        void RefreshContent(Action onRefreshCompleted);
    }
}
