/*
 * Supplies an expression-based RaisePropertyChanged for ReactiveObject. It turns a lambda such as
 * vm => vm.IsProxyPortEnabled into its property name and raises the change by that name.
 */
using ReactiveUI;
using System;
using System.Linq.Expressions;
using ExpressionType = System.Linq.Expressions.ExpressionType;

namespace ZentaNor.Client.Presentation.ViewModels
{
  // Note: this class implemented for ReactiveUI 4.6.7 behaviour
  // ReactiveUI 6.5 has no RaisePropertyChanged Expression extension
  internal static class ReactiveObjectRaisePropertyChangedExpressionMixin
  {
    [Obsolete("ReactiveUI 6.5 has no this extension. Implementation is taken from RxUI 4.6.7")]
    public static void RaisePropertyChanged<TObj, TRet>(
      this TObj This, Expression<Func<TObj, TRet>> property)
      where TObj : ReactiveObject
    {
      var prop = SimpleExpressionToPropertyName(property);
      This.RaisePropertyChanged(prop);
    }

    /// <summary>
    /// Accepts only a direct member access on the lambda parameter. A body that is not a member
    /// access leaves me null, and the resulting NullReferenceException is turned into an
    /// ArgumentException. A chain such as x =&gt; x.A.B fails the parameter check.
    /// </summary>
    private static string SimpleExpressionToPropertyName<TObj, TRet>(Expression<Func<TObj, TRet>> property)
    {
      if (property == null)
        throw new ArgumentNullException(nameof(property));

      try
      {
        var me = property.Body as MemberExpression;

        if (me.Expression.NodeType != ExpressionType.Parameter)
        {
          throw new ArgumentException("Property expression must be of the form 'x => x.SomeProperty'");
        }

        return me.Member.Name;
      }
      catch (NullReferenceException)
      {
        throw new ArgumentException("Property expression must be of the form 'x => x.SomeProperty'");
      }
    }
  }
}
