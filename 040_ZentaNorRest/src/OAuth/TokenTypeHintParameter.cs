/*
 * Carries a TokenTypeHint under the name "toke_type_hint" and overrides StringValue to write fixed
 * snake_case text for each hint. The value starts as Undefined. SetValue replaces it and returns
 * the instance, so it can sit inside a builder call.
 */
using System;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest
{
    public class TokenTypeHintParameter : RequestParameter<TokenTypeHint>
    {
        public TokenTypeHintParameter() : base("toke_type_hint", TokenTypeHint.Undefined, false)
        {

        }
        public override string StringValue
        {
            get
            {
                switch (Value)
                {
                    case TokenTypeHint.Undefined:
                        return "undefined";
                    case TokenTypeHint.AccessToken:
                        return "access_token";
                    case TokenTypeHint.RefreshToken:
                        return "refresh_token";
                    case TokenTypeHint.AuthorizationToken:
                        return "authorization_token";
                    default:
                        // Any value outside the four listed members, such as an integer cast to
                        // the enum, throws when StringValue is read, not when it is set.
                        throw new ArgumentOutOfRangeException();

                }
            }
        }
        public TokenTypeHintParameter SetValue(TokenTypeHint value)
        {
            Value = value;
            return this;
        }
    }
}
