using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

// A save file may be replaced or shared, so it is read back only into the game's own data types,
// the engine's enums (key codes) and the lists and plain values that hold them; any other type in
// the file stops the load before it is built.
public class SaveDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName, FindAssembly, null, false);
        if (type == null || !IsSaveDataType(type))
        {
            throw new SerializationException("Not a save data type: " + typeName);
        }
        return type;
    }

    static Assembly FindAssembly(AssemblyName name)
    {
        if (name.Name == "mscorlib" || name.Name == typeof(object).Assembly.GetName().Name)
            return typeof(object).Assembly;
        if (name.Name == typeof(SaveLoad).Assembly.GetName().Name)
            return typeof(SaveLoad).Assembly;
        if (name.Name == typeof(KeyCode).Assembly.GetName().Name)
            return typeof(KeyCode).Assembly;
        return null;
    }

    static bool IsSaveDataType(Type type)
    {
        if (type.IsGenericType)
        {
            if (type.GetGenericTypeDefinition() != typeof(List<>))
                return false;
            return IsSaveDataType(type.GetGenericArguments()[0]);
        }
        if (type.Assembly == typeof(SaveLoad).Assembly)
            return true;
        return type.IsPrimitive || type.IsEnum || type == typeof(string);
    }
}
