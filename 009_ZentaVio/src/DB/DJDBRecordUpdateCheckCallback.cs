/*
 * Delegate receiving an old and a new Hashtable record and returning an int.
 */
namespace ZentaVio.DB
{
    using System.Collections;

    public delegate int DJDBRecordUpdateCheckCallback(Hashtable oldRecord, Hashtable newRecord);
}
