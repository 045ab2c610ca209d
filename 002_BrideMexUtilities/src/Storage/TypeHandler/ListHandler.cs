/*
 * Dapper type handler that stores a List<T> in one column as JSON text and rebuilds it by
 * deserializing the stored value's string form.
 */
using Dapper;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;

namespace BrideMex.Utilities.Storage.TypeHandler
{
    public class ListHandler<T> : SqlMapper.TypeHandler<List<T>>
    {
        public override List<T> Parse(object value)
        {
            return JsonConvert.DeserializeObject<List<T>>(value.ToString());
        }

        public override void SetValue(IDbDataParameter parameter, List<T> value)
        {
            parameter.Value = JsonConvert.SerializeObject(value);
        }
    }
}
