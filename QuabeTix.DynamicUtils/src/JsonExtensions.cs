using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuabeTix.DynamicUtils
{
    /// <summary>
    /// Contains JSON specific extension methods.
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// Both the prefixed and unprefixed top-level keys are tried, so documents whose element
        /// names kept or lost the "cfdi:" prefix are both read; all key comparisons ignore case.
        /// </summary>
        private const string KEY_COMPROBANTE = "cfdi:comprobante";
        private const string KEY_VOUCHER = "comprobante";
        private const string KEY_EMISOR = "cfdi:emisor";
        private const string KEY_ISSUED = "emisor";
        private const string KEY_RECEPTOR = "cfdi:receptor";
        private const string KEY_RECEIVED = "receptor";
        /// <summary>
        /// Attributes appear as properties with a leading "@", the shape Json.NET gives XML
        /// attributes when it serializes an XDocument.
        /// </summary>
        private const string KEY_MY_RFC_ATTRIBUTE = "@rfc";
        private const string KEY_VOUCHER_TYPE = "@tipodecomprobante";
        private const string KEY_TAXES = "cfdi:impuestos";
        private const string KEY_TAXES2 = "impuestos";
        private const string KEY_PAYMENT_FORM = "@metodoDePago";
        private const string KEY_PAYMENT_FORM2 = "@FormaPago";
        private const string KEY_PAYMENT_FORM3 = "@FormaDePagoP";
        private const string KEY_PAYMENT_METHOD = "@MetodoPago";
        private const string KEY_PAYMENT_METHOD2 = "@MetodoDePagoDR";
        private const string KEY_AMOUNT = "@Monto";
        private const string KEY_TOTAL = "@total";
        private const string KEY_DISCOUNT = "@Descuento";
        private const string KEY_SUBTOTAL = "@subtotal";
        private const string KEY_EXCHANGE_RATE = "@tipocambio";
        private const string KEY_VOUCHER_FOLIO = "@Folio";
        private const string KEY_VOUCHER_SERIES = "@serie";
        private const string KEY_VOUCHER_CURRENCY = "@moneda";
        private const string KEY_CFDI_USE = "@UsoCFDI";
        private const string KEY_VOUCHER_SEALING_DATE = "@FechaTimbrado";
        private const string KEY_TRANSFERED_TAXES = "@TotalImpuestosTrasladados";
        private const string KEY_RETAINED_TAXES = "@TotalImpuestosRetenidos";
        private const string KEY_VOUCHER_VERSION = "@version";
        private const string KEY_COMPLEMENT = "cfdi:complemento";
        private const string KEY_COMPLEMENT2 = "complemento";
        private const string KEY_TAX_STAMP = "@UUID";
        private const string KEY_ZIP_CODE = "@lugarexpedicion";
        private const string KEY_ATTRIBUTE = "@";
        private const string KEY_COMPLEMENT_PREFIX = "cfdi:";

        /// <summary>
        /// Queries XML document.
        /// </summary>
        /// <param name="containerToken">The document or node to be queried.</param>
        /// <param name="name">Node or property name.</param>
        /// <returns>Collection of JToken found.</returns>
        public static List<JToken> FindTokens(this JToken containerToken, string name)
        {
            // The list is filled in document order, depth first, so callers taking the first
            // element get the outermost or earliest match.
            var matches = new List<JToken>();
            FindTokens(containerToken, name, matches);
            return matches;
        }

        /// <summary>
        /// Determines document type.
        /// <para>
        /// Document types: <see cref="DocumentTypeEnum"/>.
        /// </para>
        /// </summary>
        /// <exception cref="Exception">
        /// When neither the issuer nor the receiver matches the RFC.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <param name="rfc">RFC to compare with Voucher information.</param>
        /// <returns>Document type <see cref="DocumentTypeEnum"/>.</returns>
        public static DocumentTypeEnum DetermineType(this JObject jObject, string rfc)
        {
            var emisorIsMyEnterprise = false;
            var receptorIsMyEnterprise = false;

            // Only the top-level voucher property is examined; other top-level properties are
            // skipped, and the loop stops early once both sides have matched.
            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) || 
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The voucher value is re-parsed from its text, so a voucher node that is not
                    // a JSON object throws here instead of being skipped.
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        if (obj.Key.Equals(KEY_EMISOR, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(KEY_ISSUED, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var innerObj in JObject.Parse(obj.Value.ToString()))
                            {
                                // Only the first "@rfc" attribute of the issuer node is compared;
                                // the break ends the search whether or not it matched.
                                if (innerObj.Key.Equals(KEY_MY_RFC_ATTRIBUTE, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (innerObj.Value.ToString()
                                        .Equals(rfc, StringComparison.InvariantCultureIgnoreCase))
                                        emisorIsMyEnterprise = true;
                                    break;
                                }
                            }
                        }

                        if (obj.Key.Equals(KEY_RECEPTOR, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(KEY_RECEIVED, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var innerObj in JObject.Parse(obj.Value.ToString()))
                            {
                                // Unlike the issuer branch, a non-matching "@rfc" does not stop
                                // the scan, so every attribute of the receiver node is checked.
                                if (innerObj.Key.Equals(KEY_MY_RFC_ATTRIBUTE, StringComparison.InvariantCultureIgnoreCase) &&
                                    innerObj.Value.ToString()
                                        .Equals(rfc, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    receptorIsMyEnterprise = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (emisorIsMyEnterprise && receptorIsMyEnterprise) break;
            }

            // A voucher that names the company on neither side is rejected; the exception message
            // is Spanish and may reach users.
            if (!emisorIsMyEnterprise && !receptorIsMyEnterprise)
                throw new Exception("No es posible procesar comprobantes diferentes al RFC de la empresa.");

            // When the company is both issuer and receiver, the issuer side wins and the result is
            // Issued.
            return emisorIsMyEnterprise ? DocumentTypeEnum.Issued : DocumentTypeEnum.Received;
        }

        /// <summary>
        /// Gets RFC of the supplier or the customer.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <param name="rfc">RFC of the my-enterprise</param>
        /// <returns>Supplier or Customer RFC.</returns>
        public static string GetSuplierCustomerRFC(this JObject jObject, string rfc)
        {
            // Stays empty when both parties carry the given RFC or no "@rfc" attribute is found.
            var suplierCustomerRfc = string.Empty;

            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        if (obj.Key.Equals(KEY_EMISOR, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(KEY_ISSUED, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var innerObj in JObject.Parse(obj.Value.ToString()))
                            {
                                if (innerObj.Key.Equals(KEY_MY_RFC_ATTRIBUTE, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Comparison ignores case, so "abc" and "ABC" count as the
                                    // same RFC and are not returned as the counterparty.
                                    if (!innerObj.Value.ToString()
                                        .Equals(rfc, StringComparison.InvariantCultureIgnoreCase))
                                        suplierCustomerRfc = innerObj.Value.ToString();
                                    break;
                                }
                            }
                        }

                        if (obj.Key.Equals(KEY_RECEPTOR, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(KEY_RECEIVED, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var innerObj in JObject.Parse(obj.Value.ToString()))
                            {
                                // A receiver RFC that differs from the company's overwrites any
                                // issuer RFC found earlier in the same voucher node.
                                if (innerObj.Key.Equals(KEY_MY_RFC_ATTRIBUTE, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (!innerObj.Value.ToString()
                                        .Equals(rfc, StringComparison.InvariantCultureIgnoreCase))
                                        suplierCustomerRfc = innerObj.Value.ToString();
                                }
                            }
                        }
                    }
                }

                // The outer loop stops at the first top-level property that yielded a counterparty
                // RFC.
                if (!string.IsNullOrEmpty(suplierCustomerRfc))
                    break;
            }

            return suplierCustomerRfc;
        }

        /// <summary>
        /// Gets voucher type.
        /// <para>
        /// Voucher types: <see cref="VoucherTypeEnum"/>.
        /// </para>
        /// </summary>
        /// <exception cref="Exception">
        /// When voucher information is inconsistent.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Document type <see cref="VoucherTypeEnum"/>.</returns>
        public static VoucherTypeEnum GetVoucherType(this JObject jObject)
        {
            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        // Only the first character of the type decides the result, so "I" and
                        // "ingreso" both map to Income; any other value gives Other.
                        if (obj.Key.Equals(KEY_VOUCHER_TYPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (obj.Value.ToString().StartsWith(VoucherTypeConstant.INCOME_KEY, StringComparison.InvariantCultureIgnoreCase))
                                return VoucherTypeEnum.Income;
                            if (obj.Value.ToString().StartsWith(VoucherTypeConstant.OUTCOME_KEY, StringComparison.InvariantCultureIgnoreCase))
                                return VoucherTypeEnum.Outcome;
                            if (obj.Value.ToString().StartsWith(VoucherTypeConstant.PAYROLL_KEY, StringComparison.InvariantCultureIgnoreCase))
                                return VoucherTypeEnum.Payroll;
                            if (obj.Value.ToString().StartsWith(VoucherTypeConstant.PAYMENT_KEY, StringComparison.InvariantCultureIgnoreCase))
                                return VoucherTypeEnum.Payment;
                            return VoucherTypeEnum.Other;
                        }
                    }
                }
            }

            // Reached when there is no voucher node or it has no type attribute.
            throw new Exception("Los datos del comprobante son inconsistentes.");
        }

        /// <summary>
        /// Gets voucher type.
        /// </summary>
        /// <exception cref="Exception">
        /// When voucher information is inconsistent.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Document type as <see cref="string"/>.</returns>
        public static string GetVoucherTypeString(this JObject jObject)
        {
            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        if (obj.Key.Equals(KEY_VOUCHER_TYPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return obj.Value.ToString();
                        }
                    }
                }
            }

            // Raw value, untouched: unlike GetVoucherType, no prefix mapping is applied.
            throw new Exception("Los datos del comprobante son inconsistentes.");
        }

        /// <summary>
        /// Gets taxes node.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Taxes node as string.</returns>
        public static string GetTaxesNode(this JObject jObject)
        {
            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        if (obj.Key.Equals(KEY_TAXES, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(KEY_TAXES2, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Returns the taxes node serialized back to JSON text; an absent node
                            // gives an empty string rather than null.
                            return obj.Value.ToString();
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets payment form.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Payment Form of voucher.</returns>
        public static string GetPaymentForm(this JObject jObject)
        {
            // The keys are tried in order and a later one is used only when the earlier finds
            // nothing anywhere in the document, including nested complements.
            var paymentFormJTokens = jObject.FindTokens(KEY_PAYMENT_FORM);
            if (paymentFormJTokens.Count == 0)
            {
                paymentFormJTokens = jObject.FindTokens(KEY_PAYMENT_FORM2);
                if (paymentFormJTokens.Count == 0)
                    paymentFormJTokens = jObject.FindTokens(KEY_PAYMENT_FORM3);
            }

            // When several nodes match, the first found in document order is returned.
            return paymentFormJTokens.FirstOrDefault() != null
                ? paymentFormJTokens.FirstOrDefault().ToString()
                : string.Empty;
        }

        /// <summary>
        /// Gets payment method.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Payment Method of voucher.</returns>
        public static string GetPaymentMethod(this JObject jObject)
        {
            // "@MetodoDePagoDR" is consulted only when no "@MetodoPago" exists anywhere in the
            // tree.
            var paymentMethodJTokens = jObject.FindTokens(KEY_PAYMENT_METHOD);
            if (paymentMethodJTokens.Count == 0)
                paymentMethodJTokens = jObject.FindTokens(KEY_PAYMENT_METHOD2);

            return paymentMethodJTokens.FirstOrDefault() != null
                ? paymentMethodJTokens.FirstOrDefault().ToString()
                : string.Empty;
        }

        /// <summary>
        /// Gets amount for payment vouchers.
        /// <para>
        ///  Other vouchers contain the total amount of the voucher.
        /// </para>
        /// </summary>
        /// <exception cref="FormatException">
        /// When Amount not cannot be parsed to decimal.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Total amount of voucher.</returns>
        public static decimal GetAmount(this JObject jObject)
        {
            // Missing amount yields 0; a present but non-numeric or empty value throws
            // FormatException from decimal.Parse.
            var amountJTockens = jObject.FindTokens(KEY_AMOUNT);
            return amountJTockens.FirstOrDefault() != null
                ? decimal.Parse(amountJTockens.FirstOrDefault().ToString())
                : 0;
        }

        /// <summary>
        /// Gets total amount.
        /// </summary>
        /// <exception cref="FormatException">
        /// When Total not cannot be parsed to decimal.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Total amount of voucher.</returns>
        public static decimal GetTotal(this JObject jObject)
        {
            // The search is recursive, so a "@total" inside nested nodes counts too; the first in
            // document order wins.
            var totalJTockens = jObject.FindTokens(KEY_TOTAL);
            return totalJTockens.FirstOrDefault() != null
                ? decimal.Parse(totalJTockens.FirstOrDefault().ToString())
                : 0;
        }

        /// <summary>
        /// Gets the total discount amount.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Total discount amount of voucher.</returns>
        public static decimal GetTotalDiscount(this JObject jObject)
        {
            decimal totalDiscount = 0;
            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        // Only a discount attribute directly on the voucher node is read; an empty
                        // value gives 0 while non-numeric text throws.
                        if (obj.Key.Equals(KEY_DISCOUNT, StringComparison.InvariantCultureIgnoreCase))
                        {
                            totalDiscount = !string.IsNullOrEmpty(obj.Value.ToString())
                                ? decimal.Parse(obj.Value.ToString())
                                : 0;

                            return totalDiscount;
                        }
                    }
                }
            }

            return totalDiscount;
        }

        /// <summary>
        /// Gets the subtotal amount.
        /// </summary>
        /// <exception cref="FormatException">
        /// When SubTotal not cannot be parsed to decimal.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Subtotal amount of voucher.</returns>
        public static decimal GetSubTotal(this JObject jObject)
        {
            var subTotalJTokens = jObject.FindTokens(KEY_SUBTOTAL);
            return subTotalJTokens.FirstOrDefault() != null
                ? decimal.Parse(subTotalJTokens.FirstOrDefault().ToString())
                : 0;
        }

        /// <summary>
        /// Gets the currency exchange value.
        /// </summary>
        /// <exception cref="FormatException">
        /// When Currency Exchange Value cannot be parsed to decimal.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Currency Exchange Value of voucher.</returns>
        public static decimal? GetCurrencyExchange(this JObject jObject)
        {
            var exchangeRateJTockens = jObject.FindTokens(KEY_EXCHANGE_RATE);
            // Null rather than 0 marks an absent exchange rate, so callers can tell missing from a
            // parsed value.
            return exchangeRateJTockens.FirstOrDefault() != null
                ? (decimal?)decimal.Parse(exchangeRateJTockens.FirstOrDefault().ToString())
                : null;
        }

        /// <summary>
        /// Gets the folio number.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Folio of voucher, or 0 when it cannot be parsed.</returns>
        public static long GetFolio(this JObject jObject)
        {
            // The search is case-insensitive, so "@folio" and "@Folio" both match.
            var folioJTockens = jObject.FindTokens(KEY_VOUCHER_FOLIO);
            var folioValue = folioJTockens.Any() ? folioJTockens.First().ToString() : "";

            // Parsed as Int32 though the method returns long, so a folio above 2147483647, a
            // non-numeric folio such as "A12" or a missing one all return 0.
            if (Int32.TryParse(folioValue, out Int32 folio))
                return folio;

            return 0;
        }

        /// <summary>
        /// Gets the series number.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Series of voucher.</returns>
        public static string GetSeries(this JObject jObject)
        {
            var seriesJTockens = jObject.FindTokens(KEY_VOUCHER_SERIES);
            return seriesJTockens.FirstOrDefault() != null
                ? seriesJTockens.FirstOrDefault().ToString()
                : string.Empty;
        }

        /// <summary>
        /// Gets the currency code.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Currency code of voucher.</returns>
        public static string GetCurrencyCode(this JObject jObject)
        {
            var currencyJTockens = jObject.FindTokens(KEY_VOUCHER_CURRENCY);
            return currencyJTockens.FirstOrDefault() != null
                ? currencyJTockens.FirstOrDefault().ToString()
                : string.Empty;
        }

        /// <summary>
        /// Gets the use for CFDi.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Use for CFDI.</returns>
        public static string GetCfdiUse(this JObject jObject)
        {
            var cfdiUseJTockens = jObject.FindTokens(KEY_CFDI_USE);
            return cfdiUseJTockens.FirstOrDefault() != null
                ? cfdiUseJTockens.FirstOrDefault().ToString()
                : string.Empty;
        }

        /// <summary>
        /// Gets the sealing date.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Sealing date of voucher.</returns>
        public static string GetSealingDate(this JObject jObject)
        {
            var sealingDateJTokens = jObject.FindTokens(KEY_VOUCHER_SEALING_DATE);
            return sealingDateJTokens.FirstOrDefault() != null ? sealingDateJTokens.FirstOrDefault().ToString() : string.Empty;
        }

        /// <summary>
        /// Gets the total tranfer taxes.
        /// </summary>
        /// <exception cref="FormatException">
        /// When Totals cannot be parsed to decimal.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Total tranfer taxes of voucher.</returns>
        public static decimal GetTotalTranferTaxes(this JObject jObject)
        {
            // Missing total gives 0; a malformed value throws FormatException.
            var tranferTaxesJTockens = jObject.FindTokens(KEY_TRANSFERED_TAXES);
            return tranferTaxesJTockens.FirstOrDefault() != null
                ? decimal.Parse(tranferTaxesJTockens.FirstOrDefault().ToString())
                : 0;
        }

        /// <summary>
        /// Gets the total retention taxes.
        /// </summary>
        /// <exception cref="FormatException">
        /// When Totals cannot be parsed to decimal.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Total retention taxes of voucher.</returns>
        public static decimal GetTotalRetentionTaxes(this JObject jObject)
        {
            var retentionTaxesJTockens = jObject.FindTokens(KEY_RETAINED_TAXES);
            return retentionTaxesJTockens.FirstOrDefault() != null
                ? decimal.Parse(retentionTaxesJTockens.FirstOrDefault().ToString())
                : 0;
        }

        /// <summary>
        /// Gets voucher vesion.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>CFDi Version of voucher.</returns>
        public static string GetVersion(this JObject jObject)
        {
            var version = string.Empty;

            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        // Only the version attribute on the voucher node itself is read, not any
                        // nested "@version" in complements.
                        if (obj.Key.Equals(KEY_VOUCHER_VERSION, StringComparison.InvariantCultureIgnoreCase))
                        {
                            version = obj.Value.ToString();
                            return version;
                        }
                    }
                }
            }

            return version;
        }

        /// <summary>
        /// Gets voucher tax stamp.
        /// </summary>
        /// <exception cref="FormatException">
        /// When tax stamp is not a valid guid.
        /// </exception>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>UUID of voucher.</returns>
        public static Guid GetUUID(this JObject jObject)
        {
            var uuidValue = string.Empty;
            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        // Only the first complement node is searched; the break skips any later
                        // one, and an absent complement leaves the value empty.
                        if (obj.Key.Equals(KEY_COMPLEMENT, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(KEY_COMPLEMENT2, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var complementoJObj = JObject.Parse(obj.Value.ToString());
                            var uuidJTockens = complementoJObj.FindTokens(KEY_TAX_STAMP);
                            uuidValue = uuidJTockens.Count > 0 ? uuidJTockens.First().ToString() : string.Empty;
                            break;
                        }
                    }
                }
            }

            // Absent or empty UUID maps to Guid.Empty; a non-GUID string throws FormatException.
            return string.IsNullOrEmpty(uuidValue) ? Guid.Empty : Guid.Parse(uuidValue);
        }

        /// <summary>
        /// Gets voucher's complement node.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Complement node as string.</returns>
        public static string GetComplementNode(this JObject jObject)
        {
            foreach (var objJObject in jObject)
            {
                if (objJObject.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    objJObject.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(objJObject.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        if (obj.Key.Equals(KEY_COMPLEMENT, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(KEY_COMPLEMENT2, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return obj.Value.ToString();
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets voucher's zip code. Normally the company's zip code.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <returns>Zip Code as string.</returns>
        public static string GetZipCode(this JObject jObject)
        {
            var zipCodeJTockens = jObject.FindTokens(KEY_ZIP_CODE);
            return zipCodeJTockens.FirstOrDefault() != null ? zipCodeJTockens.FirstOrDefault().ToString() : string.Empty;
        }

        /// <summary>
        /// Queries XML document.
        /// </summary>
        /// <param name="containerToken">The document or node to be queried.</param>
        /// <param name="name">Node or property name.</param>
        /// <param name="matches">List where found tokens are stored for query.</param>
        private static void FindTokens(JToken containerToken, string name, List<JToken> matches)
        {
            // Values other than objects and arrays are leaves and end the recursion.
            if (containerToken.Type == JTokenType.Object)
            {
                foreach (JProperty child in containerToken.Children<JProperty>())
                {
                    // A property name matches as given, with a leading "@", or with the "cfdi:"
                    // prefix; for example "total" matches "@Total".
                    if (child.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase) ||
                        child.Name.Equals(KEY_ATTRIBUTE + name, StringComparison.InvariantCultureIgnoreCase) ||
                        child.Name.Equals(KEY_COMPLEMENT_PREFIX + name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        matches.Add(child.Value);
                    }

                    // Recursion continues into a matched value too, so nested properties with the
                    // same name are also collected.
                    FindTokens(child.Value, name, matches);
                }
            }
            else if (containerToken.Type == JTokenType.Array)
            {
                foreach (JToken child in containerToken.Children())
                {
                    FindTokens(child, name, matches);
                }
            }
        }

        /// <summary>
        /// Gets issued/received information from selected document. 
        /// Information is selected via parameterized keys.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <param name="nodeKey">Key of node to be searched.</param>
        /// <param name="key">Key of value to be found.</param>
        /// <returns>Issued/Received value as string.</returns>
        public static string GetIssuedReceivedValue(this JObject jObject, string nodeKey, string key)
        {
            var value = string.Empty;

            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        // The node key is tried with and without the "cfdi:" prefix, so
                        // "cfdi:Emisor" also finds "emisor".
                        if (obj.Key.Equals(nodeKey, StringComparison.InvariantCultureIgnoreCase) ||
                            obj.Key.Equals(nodeKey.Replace(KEY_COMPLEMENT_PREFIX, string.Empty),
                                StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var innerObj in JObject.Parse(obj.Value.ToString()))
                            {
                                // No break: when a key occurs more than once, the last match wins.
                                if (innerObj.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    value = innerObj.Value.ToString();
                                }
                            }
                        }
                    }
                }
            }

            return value;
        }


        /// <summary>
        /// Gets voucher's selected value.
        /// </summary>
        /// <param name="jObject"><see cref="JObject"/> containing the document to be parsed.</param>
        /// <param name="key">Key of value to be found.</param>
        /// <returns>Value as string.</returns>
        public static string GetVoucherValue(this JObject jObject, string key)
        {
            var value = string.Empty;

            foreach (var x in jObject)
            {
                if (x.Key.Equals(KEY_COMPROBANTE, StringComparison.InvariantCultureIgnoreCase) ||
                    x.Key.Equals(KEY_VOUCHER, StringComparison.InvariantCultureIgnoreCase))
                {
                    var comprobanteJObj = JObject.Parse(x.Value.ToString());
                    foreach (var obj in comprobanteJObj)
                    {
                        // Compares whole property names, including any "@", and the last match
                        // wins.
                        if (obj.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                        {
                            value = obj.Value.ToString();
                        }
                    }
                }
            }

            return value;
        }
    }

    /// <summary>
    /// Values start at 1, so a default of 0 is neither Issued nor Received.
    /// </summary>
    public enum DocumentTypeEnum
    {
        Issued = 1,
        Received = 2,
    }
}
