/*
 * Validates the Model object with Enterprise Library's ObjectValidator and caches the results
 * until something changes. Any named property change on this instance or on a registered child
 * view model drops the cache. A change to IsValid does not, because validation raises IsValid
 * itself. The indexer and Error read from the cache but return empty text while DisplayErrors is
 * false. DisplayErrors is pushed down to registered children while holding a one-slot semaphore,
 * the same one that guards replacing the child list. Assigning a new Model normally clears the
 * cache and hides errors again.
 */
namespace ZentaNor.Client.Presentation.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Reflection;
  using System.Threading;

  using Microsoft.Practices.EnterpriseLibrary.Validation;
  using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

  using ZentaNor.Client.Common.Contracts;
  using ZentaNor.Client.Common.Contracts.Interfaces;
  using ZentaNor.Client.Common.Extensions;

  using ReactiveUI;

  public abstract class ValidatedViewModelBase<TModel> : ViewModelReactiveObject, IValidatedViewModel
    where TModel : class
  {
    /// <summary>
    ///   Object to control access to the children collection
    /// </summary>
    private readonly SemaphoreSlim childrenAccessSemaphore = new SemaphoreSlim(1, 1);

    protected readonly string isValidPropertyName;

    private readonly List<IValidatedViewModel> childrenViewModels;

    private bool displayErrors;

    private TModel model;

    protected ValidatedViewModelBase()
    {
      this.childrenViewModels = new List<IValidatedViewModel>();

      this.isValidPropertyName = nameof(this.IsValid);

      // The handler is also attached to each child registered later, so an edit in any child
      // invalidates this parent's cached results too.
      this.PropertyChanged += this.OnPropertyChanged;

      // WhenAnyValue also emits the current Model on subscription, so this runs once during
      // construction as well as on every later Model assignment.
      this.WhenAnyValue(vm => vm.Model)
          .Subscribe(
            _ =>
              {
                if (!this.DoNotClearValidationResultOnModelChanged)
                {
                  this.ClearValidationCache();
                  this.DisplayErrors = false;
                }
              })
          .DisposeWith(this);
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // An empty name, raised by ClearValidationCache and DisplayErrors to refresh every binding,
      // keeps the cache. IsValid is skipped because Validate raises it right after filling the
      // cache, and clearing it there would throw each fresh result away. Only the name is
      // compared, so a child's IsValid notification is skipped too.
      if (!string.IsNullOrEmpty(args.PropertyName) && args.PropertyName != this.isValidPropertyName)
      {
        this.LastValidationResults = null;
      }
    }

    /// <summary>
    ///   Performs validation of this instance
    /// </summary>
    /// <returns>Array of validation results</returns>
    protected ValidationResults Validate()
    {
      // A cache hit returns at once without raising anything. A miss validates Model, not this
      // view model, stores the result and then notifies IsValid so bindings re-read it.
      var validationResults = this.LastValidationResults;
      if (validationResults == null)
      {
        var validator = new ObjectValidator(ValidationFactory.DefaultCompositeValidatorFactory);
        this.LastValidationResults = validationResults = validator.Validate(this.Model);
        this.RaisePropertyChanged(this.isValidPropertyName);
      }

      return validationResults;
    }

    /// <summary>
    ///   Clears the cached validation result and raise event that notifies whole object has been changed.
    /// </summary>
    protected void ClearValidationCache()
    {
      this.LastValidationResults = null;
      // With INotifyPropertyChanged an empty property name means all properties changed, so
      // bindings query the indexer and Error again.
      this.RaisePropertyChanged(string.Empty);
    }

    protected string FormatValidationMessage(IEnumerable<ValidationResult> validationResults)
    {
      // Results are grouped by Tag, or by Key when Tag is null, and each group becomes a header
      // line followed by indented messages. Example: two results keyed "Name" with no tag, and a
      // Target whose Name property has DisplayName "File name", give "File name:", "   - first"
      // and "   - second" on separate lines. Groups are separated by newlines.
      return string.Join(Environment.NewLine,

        validationResults.GroupBy(
                           result =>
                             {
                               return result.Tag ?? result.Key;
                             })
                         .Select(
                           results =>
                             {
                               string header;
                               var firstResult = results.First();
                               var type = firstResult.Target.GetType();
                               // The group key may be a tag rather than a property name. In that
                               // case this lookup usually fails and the header falls back to the
                               // tag.
                               var propertyInfo = type.GetProperty(results.Key);
                               if (propertyInfo != null)
                               {
                                 var displayNameAttribute = propertyInfo.GetCustomAttributes(typeof(DisplayNameAttribute), true)
                                                                        .Cast<DisplayNameAttribute>()
                                                                        .SingleOrDefault();
                                 header = displayNameAttribute == null ? propertyInfo.Name : displayNameAttribute.DisplayName;
                               }
                               else if (!string.IsNullOrEmpty(firstResult.Tag))
                               {
                                 header = firstResult.Tag;
                               }
                               else
                               {
                                 header = firstResult.Key;
                               }

                               return header + ":" + Environment.NewLine + string.Join(Environment.NewLine, results.Select(result => "   - " + result.Message));
                             }));
    }

    public string this[string columnName]
    {
      get
      {
        // Column errors stay hidden until DisplayErrors is set. After that, every cached message
        // whose Key equals the column name is joined with newlines.
        if (!this.DisplayErrors)
        {
          return string.Empty;
        }

        var res = this.Validate()
                      .Where(result => result.Key == columnName)
                      .Select(result => result.Message);
        return string.Join(Environment.NewLine, res);
      }
    }

    public string Error
    {
      get
      {
        if (!this.DisplayErrors)
        {
          return string.Empty;
        }

        var validationResults = this.Validate();
        return validationResults.IsValid ? string.Empty : this.FormatValidationMessage(validationResults);
      }
    }

    public void RegisterChildValidatedViewModels(IEnumerable<IValidatedViewModel> viewModels)
    {
      try
      {
        this.childrenAccessSemaphore.Wait();
        // Old children are unsubscribed before the list is cleared, so a replaced child no longer
        // invalidates this cache. Passing null leaves no children.
        this.childrenViewModels.ForEach(viewModel => viewModel.PropertyChanged -= this.OnPropertyChanged);
        this.childrenViewModels.Clear();

        if (viewModels != null)
        {
          this.childrenViewModels.AddRange(viewModels);
          this.childrenViewModels.ForEach(
            viewModel =>
              {
                viewModel.DisplayErrors = this.DisplayErrors;
                viewModel.PropertyChanged += this.OnPropertyChanged;
              });
        }
      }
      finally
      {
        // Release is called only when the count shows the slot is taken. Calling it on a free
        // one-slot semaphore would throw.
        if (this.childrenAccessSemaphore.CurrentCount < 1)
        {
          this.childrenAccessSemaphore.Release();
        }
      }
    }

    /// <summary>
    /// Reading IsValid fills the cache when it is empty.
    /// </summary>
    public bool IsValid => this.Validate().IsValid;

    public bool DisplayErrors
    {
      get { return displayErrors; }
      set
      {
        try
        {
          this.childrenAccessSemaphore.Wait();
          // A notification is raised only on a real change, but children are set on every
          // assignment so that they stay in step.
          if (this.displayErrors != value)
          {
            this.displayErrors = value;
            this.RaisePropertyChanged(string.Empty);
          }

          this.childrenViewModels.ForEach(viewModel => viewModel.DisplayErrors = value);
        }
        finally
        {
          if (this.childrenAccessSemaphore.CurrentCount < 1)
          {
            this.childrenAccessSemaphore.Release();
          }
        }
      }
    }

    /// <summary>
    /// Replaces the cache with this single result without raising any notification. The next named
    /// property change discards it.
    /// </summary>
    public void SetValidationError(ValidationResult result)
    {
      this.LastValidationResults = new ValidationResults();
      this.LastValidationResults.AddResult(result);
    }

    public TModel Model
    {
      get { return model; }
      set { this.RaiseAndSetIfChanged(ref model, value); }
    }

    public ValidationResults LastValidationResults { get; set; }

    /// <summary>
    /// When true, a Model change skips the ClearValidationCache call and leaves DisplayErrors as it
    /// is.
    /// </summary>
    public bool DoNotClearValidationResultOnModelChanged { get; set; }
  }
}
