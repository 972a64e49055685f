/*
 * Flattens dynamic object trees into DictionaryA entries keyed by dot-joined paths, then reads
 * values back by path. ConvertToDictionary recurses through nested ExpandoObjects and lists, and
 * gives every element of a list the same prefix, so repeated records show up as repeated keys in
 * order. GetDynamicValues picks the entries whose key contains the path. When grouping is on,
 * GroupSimilarData splits that run into one record each time a key repeats, naming each record
 * path plus a counter from 1. The generic overload returns one converted value and falls back to
 * default(T) on any failure.
 */
using System.ComponentModel;
using System.Dynamic;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Linq;

namespace QuabeTix.DynamicUtils
{
    public static class DynamicUtil
    {

        /// <summary>
        /// Copies every property that TypeDescriptor reports for the runtime type into an
        /// ExpandoObject; a null value throws on GetType.
        /// </summary>
        public static dynamic ToDynamic(this object value)
        {
            IDictionary<string, object> expando = new ExpandoObject();

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value.GetType()))
            {
                expando.Add(property.Name, property.GetValue(value));
            }

            return expando as ExpandoObject;
        }
        /// <summary>
        /// Example with path "a" and items a.Id=1, a.Name=x, a.Id=2, a.Name=y: the third item
        /// repeats a.Id, so "a1" {Id=1, Name=x} is emitted and a new record starts. The last item
        /// then flushes "a2" {Id=2, Name=y}.
        /// </summary>
        static DictionaryA<string, dynamic> GroupSimilarData(DictionaryA<string, dynamic> dictionaryToGroup, string path)
        {
            DictionaryA<string, dynamic> resultDictionary = null;
            int count = 0;
            if (dictionaryToGroup.Items.Count > 1)
            {
                //Funcion que agrupa cuando vienen varios registros del mismo objeto
                resultDictionary = new DictionaryA<string, dynamic>();
                DictionaryA<string, dynamic> innerActualDictionary = new DictionaryA<string, dynamic>();
                int index = 0;
                foreach (var item in dictionaryToGroup.Items)
                {

                    // Exact, case-sensitive key comparison, unlike DictionaryA.ContainsKey.
                    if (innerActualDictionary.Items.Any(p => p.Key == item.Key))
                    {
                        resultDictionary.Add(path + (++count), innerActualDictionary.Clone());
                        // A new instance is needed because the clone shares its list with the
                        // record just emitted.
                        innerActualDictionary = new DictionaryA<string, dynamic>();
                        innerActualDictionary.Add(item.Key, item.Value);
                        // If the repeating key is also the last item, its one-entry record must be
                        // flushed here because the loop ends.
                        if (index >= dictionaryToGroup.Items.Count() - 1)
                        {
                            resultDictionary.Add(path + (++count), innerActualDictionary.Clone());
                        }
                    }
                    else if (index >= dictionaryToGroup.Items.Count() - 1)
                    {
                        innerActualDictionary.Add(item.Key, item.Value);
                        resultDictionary.Add(path + (++count), innerActualDictionary.Clone());


                    }
                    else
                    {
                        innerActualDictionary.Add(item.Key, item.Value);

                    }
                    index++;
                }

            }
            else
            {
                // With zero or one entry, the input instance itself is returned, not a copy.
                resultDictionary = dictionaryToGroup;
            }

            return resultDictionary;
        }

        public static DictionaryA<string, dynamic> GetDynamicValues(dynamic data, string path, bool grooping = true)
        {


            DictionaryA<string, dynamic> dictionary = null;
            // Already-flattened input is read directly; anything else is flattened first.
            if (data is DictionaryA<string, dynamic>)
                dictionary = data as DictionaryA<string, dynamic>;
            else
                dictionary = ConvertToDictionary(data);


            // Substring matching means a short path can also pull in unrelated keys that merely
            // contain it.
            List<KeyValuePair<string, dynamic>> valuesToRead = dictionary.GetValuesOrDefault(path);

            #region Grouping
            DictionaryA<string, dynamic> resultData = new DictionaryA<string, dynamic>();
            foreach (var item in valuesToRead)
            {
                resultData.Add(item.Key, item.Value);
            }
            if (grooping)
            {
                resultData = GroupSimilarData(resultData, path);
            }


            return resultData;
            #endregion
        }
        /// <summary>
        /// Tries three sources in order and returns at the first that succeeds; any exception in
        /// the outer block yields default(T).
        /// </summary>
        public static T GetDynamicValues<T>(dynamic data, string path)
        {
            try
            {
                DictionaryA<string, dynamic> dictionary = new DictionaryA<string, dynamic>();
                DictionaryA<string, dynamic> resultData = new DictionaryA<string, dynamic>();
                try
                {
                    // First treats data as something with a Value holding a DictionaryA, such as
                    // one grouped record pair. Any exception silently falls through. For a
                    // reference type T a missing key converts null to null and returns it here.
                    DictionaryA<string, dynamic> valueData = data.Value as DictionaryA<string, dynamic>;
                    var objResult = valueData.Items.FirstOrDefault(p => p.Key == path);
                    object valueResult = objResult.Value;
                    var resultadoConvertido = (T)Convert.ChangeType(valueResult, typeof(T));
                    return resultadoConvertido;
                }
                catch
                {
                }

                // Second source: an exact key match on a DictionaryA; a missing key gives a null
                // Value.
                if (data is DictionaryA<string, dynamic>)
                {
                    resultData = data;
                    object objResult = resultData.Items.FirstOrDefault(p => p.Key == path).Value;
                    var resultadoConvertido = (T)Convert.ChangeType(objResult, typeof(T));
                    return resultadoConvertido;
                }

                // Last source: flatten and take the first key containing the path,
                // case-insensitively.
                dictionary = ConvertToDictionary(data);


                List<KeyValuePair<string, dynamic>> valuesToRead = dictionary.GetValuesOrDefault(path);



                foreach (var item in valuesToRead)
                {
                    resultData.Add(item.Key, item.Value);
                }


                // No match leaves a null value; converting null to a value type throws and the
                // outer catch returns default(T).
                object resultadoConvertido2 = resultData.Items.FirstOrDefault().Value;
                return (T)Convert.ChangeType(resultadoConvertido2, typeof(T));

            }
            catch
            {

                return default(T);
            }

        }
        /// <summary>
        /// Example: {order:{id:1, lines:[{sku:"x"},{sku:"y"}]}} gives order.id=1, order.lines.sku=x
        /// and order.lines.sku=y. Input that is not an IDictionary fails the cast and gives an
        /// empty result. A mid-loop exception keeps the entries already added.
        /// </summary>
        public static DictionaryA<string, dynamic> ConvertToDictionary(dynamic data, string prefix = "")
        {
            DictionaryA<string, dynamic> dictionary = new DictionaryA<string, dynamic>();
            try
            {
                IDictionary<string, object> dictionaryJson = (IDictionary<string, object>)data;

                foreach (KeyValuePair<string, object> item in dictionaryJson)
                {
                    if (item.Value is List<object>)
                    {
                        object valueInner = item.Value;

                        foreach (var valueToConvert in valueInner as List<object>)
                        {
                            // Scalar list elements fail the cast in the recursive call and add
                            // nothing.
                            dictionary.Add(ConvertToDictionary(valueToConvert, prefix + item.Key + "."));
                        }
                    }
                    else if (!(item.Value is ExpandoObject))
                    {
                        dictionary.Add(prefix + item.Key, item.Value);
                    }
                    else
                    {
                        dictionary.Add(ConvertToDictionary(item.Value, prefix + item.Key + "."));
                    }
                }

            }
            catch
            {

            }


            return dictionary;
        }
        public static DictionaryA<string, dynamic> ConvertToDictionary(string jsonContent, string prefix = "")
        {
            var data = jsonContent.ConvertToDynamic();
            // The text is parsed by ConvertToDynamic and flattened from the root, so keys carry no
            // prefix.
            return ConvertToDictionary(data);
        }
        public static DictionaryA<string, dynamic> ConvertToDictionary(XmlDocument xmlDocument, string prefix = "")
        {
            // The whole document's OuterXml is turned into a dynamic tree, then flattened the same
            // way.
            var data = xmlDocument.OuterXml.ConvertXMLToDynamic();
            return ConvertToDictionary(data);
        }
    }
}
