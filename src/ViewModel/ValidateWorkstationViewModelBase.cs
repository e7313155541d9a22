/*
 * Base for view models checked by a FluentValidation validator and exposed through
 * INotifyDataErrorInfo. Validate runs the validator, and UpdateValidationResults keeps only the
 * newest result. It raises ErrorsChanged for every property that failed in either the previous or
 * the new result, so errors that have cleared are refreshed too. HasErrors is true until the first
 * result exists. GetErrors filters the stored failures by property name.
 */
namespace Workstation.ViewModel
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections;
    using System.ComponentModel;

    using FluentValidation;
    using FluentValidation.Internal;
    using FluentValidation.Results;

    using Workstation.Utils;

    public class ValidateWorkstationViewModelBase<T>: WorkstationViewModelBase, INotifyDataErrorInfo where T: WorkstationViewModelBase
    {
        protected ValidationResult _validationResults;
        protected AbstractValidator<T> _validator;

        private List<string> _validationErrorsFilter = new List<string>();
        protected List<string> ValidationErrorsFilter { get { return _validationErrorsFilter; } }

        public bool HasErrors
        {
            get
            {
                // A missing result counts as having errors, so commands gated on !HasErrors stay
                // disabled before the first validation.
                if (_validationResults == null)
                {
                    return true;
                }

                return !this._validationResults.IsValid;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            if (!HasErrors || _validationResults == null)
            {
                return null;
            }

            // An empty name asks for errors on the whole object: every message, or only the
            // properties listed in ValidationErrorsFilter when that list is not empty. A null name
            // falls to the else branch and matches only failures whose PropertyName is null.
            if (propertyName == string.Empty)
            {
                if (ValidationErrorsFilter.Count == 0)
                {
                    return _validationResults.Errors.Select(val => val.ErrorMessage).ToList();
                }
                else
                {
                    return _validationResults.Errors.Where(val => ValidationErrorsFilter.Contains(val.PropertyName)).Select(val => val.ErrorMessage).ToList();
                }
            }
            else
            {
                return _validationResults.Errors.Where(val => val.PropertyName == propertyName).Select(val => val.ErrorMessage).ToList();
            }
        }

        protected void Validate(T instanceToValidate)
        {
            // With no validator set, nothing runs and the stored result stays as it was.
            if (_validator != null)
            {
                ValidationResult result = _validator.Validate(instanceToValidate);
                this.UpdateValidationResults(result);
            }
        }

        /// <summary>
        /// Replaces the stored result with this single failure. Earlier failures disappear from
        /// GetErrors but still get an ErrorsChanged notice.
        /// </summary>
        protected void DisplayValidationFailure(ValidationFailure newFailure)
        {
            var validateResult = new ValidationResult(new List<ValidationFailure> { newFailure });
            UpdateValidationResults(validateResult);
        }

        protected void UpdateValidationResults(ValidationResult validateResult)
        {
            IList<ValidationFailure> allErrors = null;
            // Example: the previous result failed on Email and Password and the new one fails on
            // Email only. Notices go to both properties, so the Password error is cleared in the
            // bindings.
            if (_validationResults != null)
            {
                allErrors = _validationResults.Errors;
                allErrors = allErrors.Concat(validateResult.Errors).ToList();
            }
            else
            {
                allErrors = validateResult.Errors;
            }
            
            this._validationResults = validateResult;

            this.RaiseErrorsChanged(allErrors);
        }

        protected void RaiseErrorsChanged(IList<ValidationFailure> errors)
        {
            var errorsChangedDelegate = this.ErrorsChanged;
            if (errorsChangedDelegate != null && errors != null)
            {
                // Grouping removes duplicate names, so each property gets one event even when it
                // failed several times. If neither result had failures, no event is raised.
                errors.Select(item => item.PropertyName)
                    .GroupBy(propertyName => propertyName)
                    .Select(grp => grp.Key)
                    .ForEach(propertyName =>
                    {
                        var args = new DataErrorsChangedEventArgs(propertyName);
                        errorsChangedDelegate(this, args);
                    });
            }
        }
    }
}
