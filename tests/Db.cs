using System;
using System.Collections.Generic;
using System.Configuration;
using Npgsql;

/// <summary>
/// Test data put straight into the database (so the data tests do not depend on the seeds):
/// surfaces with fields, items and field values, each with names no other test uses.
/// </summary>
public static class Db
{
    /// <summary>
    /// a name no other test run uses
    /// </summary>
    public static string Unique(string name)
    {
        return name + Guid.NewGuid().ToString("N").Substring(0, 10);
    }

    /// <summary>
    /// runs SQL with positional values (@p0, @p1, ...) and returns the first value
    /// </summary>
    public static object Scalar(string sql, params object[] values)
    {
        using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["db"].ConnectionString))
        {
            connection.Open();
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                return command.ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// inserts a row and returns its recId
    /// </summary>
    public static int Insert(string sql, params object[] values)
    {
        return Convert.ToInt32(Scalar(sql + " RETURNING recId", values));
    }

    /// <summary>
    /// a surface with fields (name, field type), returning the surface's recId and the fields' recIds by name
    /// </summary>
    public static int Surface(string name, out Dictionary<string, int> fields, params (string name, int type)[] fieldList)
    {
        int surfaceId = Insert("INSERT INTO pal_surface (name, surface) VALUES (@p0, @p0)", name);
        fields = new Dictionary<string, int>();
        int sequence = 0;
        foreach ((string fieldName, int type) in fieldList)
            fields[fieldName] = Insert("INSERT INTO pal_surfaceField (surfaceId, surfaceFieldName, surfaceFieldDisplay, surfaceFieldTypeId, sequence, isActive) VALUES (@p0, @p1, @p1, @p2, @p3, true)",
                surfaceId, fieldName, type, ++sequence);
        return surfaceId;
    }

    /// <summary>
    /// an item of a surface
    /// </summary>
    public static int Item(int surfaceId, int userLink = 0)
    {
        return Insert("INSERT INTO pal_surfaceItem (surfaceId, userLink, isActive) VALUES (@p0, @p1, true)", surfaceId, userLink);
    }

    /// <summary>
    /// a field value of an item
    /// </summary>
    public static int Value(int itemId, int fieldId, string text = "", int number = 0, decimal dec = 0, bool flag = false, DateTime? date = null, int lookupId = 0)
    {
        return Insert("INSERT INTO pal_surfaceFieldData (surfaceItemId, surfaceFieldID, surfaceFieldValueChar, surfaceFieldValueNum, surfaceFieldValueDecimal, surfaceFieldValueBool, surfaceFieldValueDate, surfaceFieldLookupID)"
            + " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", itemId, fieldId, text, number, dec, flag, date ?? DateTime.MinValue, lookupId);
    }
}
