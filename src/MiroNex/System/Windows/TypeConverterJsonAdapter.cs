/*
 * Lets Json.NET write a T as the string its component-model type converter gives, and read it back
 * from a JSON string token through the converter for the requested type.
 */
namespace System.Windows
{
  [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
  public class TypeConverterJsonAdapter<T> : Newtonsoft.Json.JsonConverter<T>
  {
    #region Methods

    public override void WriteJson(
      Newtonsoft.Json.JsonWriter writer
      , T value
      , Newtonsoft.Json.JsonSerializer serializer)
    {
      var str = System.ComponentModel.TypeDescriptor.GetConverter(value).ConvertToString(value);
      writer.WriteValue(str);
    }

    public override T ReadJson(
      Newtonsoft.Json.JsonReader reader
      , Type objectType
      , T existingValue
      , Boolean hasExistingValue
      , Newtonsoft.Json.JsonSerializer serializer)
    {
      var converter = System.ComponentModel.TypeDescriptor.GetConverter(objectType);
      var type = reader.ValueType;
      // Only string tokens are converted; a null, number or any other token reaches the throw
      // below.
      if (type == typeof(string))
        return (T) converter.ConvertFromString((string) reader.Value);
      throw new Exception(string.Format("TypeConverterJsonAdapter: misstype {0}", type));
    }

    #endregion
  }
}
