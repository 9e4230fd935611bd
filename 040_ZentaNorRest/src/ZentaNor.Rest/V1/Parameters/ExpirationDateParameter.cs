/*
 * Sends expirationDate as a year-month-day string built from the given DateTime, so any
 * time-of-day part is dropped.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System;

namespace ZentaNor.Rest.V1.Parameters
{
    public class ExpirationDateParameter : RequestParameter<string>
    {
        public ExpirationDateParameter(DateTime value) : base("expirationDate", value.ToString("yyyy-MM-dd"))
        {
        }
    }
}
