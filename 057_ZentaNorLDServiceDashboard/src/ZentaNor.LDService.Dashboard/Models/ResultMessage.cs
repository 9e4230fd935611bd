/*
 * The read-only outcome of an operation, carrying a success flag, a message kind and text. It is
 * marked Serializable for binary serialization.
 */
using System;
using ZentaNor.LDService.Dashboard.Helpers;

namespace ZentaNor.LDService.Dashboard.Models
{
    [Serializable]
    public class ResultMessage
    {
        public ResultMessage(bool isSuccessful, ResultMessageTypeEnum type, string message)
        {
            IsSuccessful = isSuccessful;
            MessageType = type;
            Message = message;
        }
        public ResultMessageTypeEnum MessageType { get; }
        public bool IsSuccessful { get; }
        public string Message { get; }
    }
}
