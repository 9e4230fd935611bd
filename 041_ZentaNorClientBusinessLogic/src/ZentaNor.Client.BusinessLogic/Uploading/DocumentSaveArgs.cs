using System;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic.Uploading
{
    /// <summary>
    /// What an uploader hands on when the upload of an object has finished: the object and the result of its upload
    /// </summary>
    public class DocumentSaveArgs<TData, TResult> : EventArgs
        where TData : BaseUploadObject
        where TResult : class
    {
        public DocumentSaveArgs(TData uploadObject, OperationResult<TResult> operationResult)
        {
            UploadObject = uploadObject;
            OperationResult = operationResult;
        }

        public TData UploadObject { get; }

        public OperationResult<TResult> OperationResult { get; }
    }
}
