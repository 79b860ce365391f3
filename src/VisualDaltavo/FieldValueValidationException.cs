/*
 * Carries a FieldFormatStatus from field validation; an exception built from a message alone keeps
 * Status at its default, Ok.
 */
using System;
using System.Security.Permissions;

namespace VisualDaltavo
{
    public class FieldValueValidationException : Exception
    {
        FieldFormatStatus mStatus;

        public FieldValueValidationException(FieldFormatStatus status)
        {
            mStatus = status;
        }

        public FieldValueValidationException(String message)
            : base(message)
        {
        }

        public FieldFormatStatus Status
        {
            get { return mStatus; }
        }
    }
}
