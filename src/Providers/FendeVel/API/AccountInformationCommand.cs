/*
 * Requests the account summary with all data included and turns the JSON reply into an
 * AccountInformation object, including its list of payments. ParseResult reads the reply as a flat
 * stream of JSON tokens and sorts each value by its property name alone, without tracking nesting.
 * Account-level fields are written straight onto the result. Payment fields are gathered into one
 * reusable Payment object, which is committed when an object closes inside the "paymets" array. On
 * empty input or any exception the method returns null and sets err; on success err stays empty.
 */
using Providers.FendeVel.API;
using Providers.OTTBase;
using System;
using System.Xml;
using Tools;

namespace Providers.FendeVel.API
{
    class AccountInformationCommand : AccountInformationBaseCommand
    {
        public AccountInformationCommand(ApiManagerBase manager, OTTBaseProviderType.AccountInformationReceiverHandler receiver)
            :base(manager,receiver)
        {
        }

        /// <summary>
        /// Appends the fixed account-info path with datamode=all to the API base URL from the
        /// manager.
        /// </summary>
        protected override String MakeUrl()
        {
            return MyUrl.CombineUrl(ApiManagerBase.GetApiBaseURL(), "/api/xapi10/accountinfo/?datamode=all");
        }

        protected override AccountInformation ParseResult(string text, out string err)
        {
            // err starts empty so that callers can tell success apart from the two failure paths
            // below.
            err = "";

            if (String.IsNullOrEmpty(text))
            {
                err = "Error!";
                return null;
            }

            AccountInformation account_information = new AccountInformation();
            AccountInformation.Payment payment = new AccountInformation.Payment();
            // True only between the start and end of the array whose property is "paymets", so
            // payment objects are told apart from other objects in the reply.
            bool paymets_mode = false;

            try
            {
                Tools.JsonReader j = new JsonReader(text);
                while (j.Read())
                {
                    switch (j.Token) {
                        case JsonReader.EToken.StartArray:
                            if (CfgString.ToLower(j.PropertyName) == "paymets")
                            {
                                paymets_mode = true;
                            }
                            break;
                        // Any array end clears the mode, so a nested array inside a payment would
                        // also end payment collection early.
                        case JsonReader.EToken.EndArray:
                            paymets_mode = false; break;

                        case JsonReader.EToken.EndObject:
                            // A payment is committed only inside the payments array and only when
                            // its Date is not the empty string, which skips objects that never set
                            // pay_date; a fresh Payment is then started so the next entry does not
                            // overwrite the one just added.
                            if (paymets_mode && payment.Date != "")
                            {
                                account_information.Payments.Add(payment);
                                payment = new AccountInformation.Payment();
                            }
                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            // Values are trimmed before use, and properties are matched
                            // case-insensitively through CfgString.ToLower.
                            String v = j.Value.Trim();
                            switch (CfgString.ToLower(j.PropertyName))
                            {
                                // Property names are matched wherever they appear in the tree, so
                                // a later duplicate key anywhere in the reply overwrites an
                                // earlier one.
                                case "personal_account":
                                    account_information.AccountNumber = MyStrings.SafeToInt(v);
                                    break;
                                case "name":
                                    account_information.TariffName = v;
                                    break;
                                case "currency":
                                    account_information.Currency = v;
                                    break;
                                case "balance":
                                    account_information.Balance = v;
                                    break;
                                case "full_price":
                                    account_information.Price = v;
                                    break;
                                case "expiry_date":
                                    account_information.PaidUpTo = v;
                                    break;
                                case "active":
                                    // Any casing of "true" counts as active; every other value,
                                    // including "1", gives false.
                                    account_information.IsActive = (v.ToLower() == "true");
                                    break;
                                case "period":
                                    account_information.Period = v;
                                    break;
                                case "number_additional_accounts":
                                    account_information.AdditionAccounts = MyStrings.SafeToInt(v);
                                    break;
                                case "count_channel":
                                    account_information.ChannelCount = MyStrings.SafeToInt(v);
                                    break;
                                // The payment fields are written even outside the payments array,
                                // but they are only kept when the object closes while payment mode
                                // is on.
                                case "pay_date":
                                    payment.Date = v;
                                    break;
                                case "fl_in":
                                    // Only the exact string "1" marks an incoming payment; "true"
                                    // or "0" give false.
                                    payment.In = (v == "1");
                                    break;
                                case "sum_pay":
                                    payment.Sum = v;
                                    break;
                                case "descript":
                                    payment.Description = v;
                                    break;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // A parse failure discards any partial result, so callers never see a half-filled
                // AccountInformation.
                err = "Crash in AccountInformationCommand parser";
                ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser " + e.ToString());
                return null;
            }

            return account_information;
        }
    }
}
