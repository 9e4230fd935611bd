/*
 * Holds a delegate supplied later through SetGetter; GetSaveOptions returns null until a non-null
 * getter is set.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.Common.Infrastructure
{
   public class PredefinedSaveOptionsHelper : IPredefinedSaveOptionsHelper
   {
      private Func<NdDocumentInfo> getter;
      public NdDocumentInfo GetSaveOptions()
      {
         return getter?.Invoke();
      }

      public void SetGetter(Func<NdDocumentInfo> getter)
      {
         this.getter = getter;
      }
   }
}
