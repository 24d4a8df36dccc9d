/*
 * Rebuilds an object graph from a PersistDataPackage written by PersistableDataEncoder.
 * DecodeDataPackage builds a PackageDataDecodeInfo that indexes the package's descriptors by ID.
 * RebuildObjectRecursively and RebuildCollectionRecursively then call each other, through
 * HandlePolymorphicElement for collection elements, to create instances and fill members by name
 * from each descriptor. Repeated references resolve through the decodedObjects and
 * decodedCollections tables. Errors are appended to the static ErrorLog and logged once at the end
 * rather than thrown. IPersistCompleteNotifyable objects are told only after the whole graph
 * exists, and the static fields are shared by every decode.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// Per-decode lookup state: descriptors and resolved types keyed by descriptor uniqueID, plus
    /// the instances built so far keyed by their encoded instance IDs.
    /// </summary>
    public class PackageDataDecodeInfo
    {
        public bool includeProperties;
        public Dictionary<int, Type> representingObjectTypes = new Dictionary<int, Type>();
        public Dictionary<int, PersistObjectDescriptor> objectDescriptors = new Dictionary<int, PersistObjectDescriptor>();
        public Dictionary<int, PersistCollectionDescriptor> collectionDescriptors = new Dictionary<int, PersistCollectionDescriptor>();
        /// <summary>
        /// Object and collection instance IDs come from separate encoder counters, so they live in
        /// separate tables; an object and a collection may carry the same number.
        /// </summary>
        public Dictionary<int, object> decodedObjects = new Dictionary<int, object>();
        public Dictionary<int, object> decodedCollections = new Dictionary<int, object>();

        /// <summary>
        /// Filled in the order objects are created during the rebuild, and notified only after the
        /// root has finished decoding.
        /// </summary>
        public List<IPersistCompleteNotifyable> decodedNotifyables = new List<IPersistCompleteNotifyable>();

        public PackageDataDecodeInfo(
            PersistObjectDescriptor[] dataDescriptors,
            PersistCollectionDescriptor[] collectionDescriptors,
            bool includeProperties
        )
        {
            this.includeProperties = includeProperties;

            if(dataDescriptors != null && dataDescriptors.Length > 0)
            {
                foreach(var descriptor in dataDescriptors)
                {
                    // Type.GetType with a FullName that carries no assembly finds only types in
                    // the calling assembly or the core library. An unresolved name gets no entry
                    // here, so decoding such an object later logs an error and yields null.
                    Type type = Type.GetType(descriptor.representingInstanceType);
                    if(type != null)
                        this.representingObjectTypes.Add(descriptor.uniqueID, type);

                    // Dictionary.Add throws on a repeated uniqueID, so each descriptor ID must
                    // appear once in the package.
                    this.objectDescriptors.Add(descriptor.uniqueID, descriptor);
                }
            }

            if(collectionDescriptors != null && collectionDescriptors.Length > 0)
            {
                foreach(var collection in collectionDescriptors)
                {
                    this.collectionDescriptors.Add(collection.uniqueID, collection);
                }
            }
        }

        /// <summary>
        /// Unknown IDs give null instead of throwing, and RebuildObjectRecursively turns that into
        /// a logged error.
        /// </summary>
        public Type GetObjectTypeByID(int descriptorID)
        {
            if(this.representingObjectTypes.ContainsKey(descriptorID))
            {
                return this.representingObjectTypes[descriptorID];
            }
            return null;
        }

        public PersistObjectDescriptor GetObjectDescriptorByID(int descriptorID)
        {
            if(this.objectDescriptors.ContainsKey(descriptorID))
            {
                return this.objectDescriptors[descriptorID];
            }
            return null;
        }

        public PersistCollectionDescriptor GetCollectionDescriptorByID(int descriptorID)
        {
            if(this.collectionDescriptors.ContainsKey(descriptorID))
            {
                return this.collectionDescriptors[descriptorID];
            }
            return null;
        }
    }

    public static class PersistedDataDecoder
    {
        public static string ErrorLog;
        /// <summary>
        /// Set by each DecodeDataPackage call and read by every nested rebuild during that call.
        /// </summary>
        static bool InvokeConstructers = false;
        public static object DecodeDataPackage(PersistDataPackage package, bool invokeConstructers = false)
        {
            // The log is cleared before the null check, so even a null package leaves it empty.
            ErrorLog = string.Empty;
            InvokeConstructers = invokeConstructers;
            if(package == null) return null;
            
            PackageDataDecodeInfo packageDecodeInfo = new PackageDataDecodeInfo(package.objectDescriptors, package.collectionDescriptors, package.includeProperties);
            var rootObject = RebuildObjectRecursively(package.rootElement, packageDecodeInfo);

            // These run only after the whole graph is built, so DecodeComplete sees every
            // reference already assigned, including back-references.
            for(int i = 0; i < packageDecodeInfo.decodedNotifyables.Count; i++)
            {
                packageDecodeInfo.decodedNotifyables[i].DecodeComplete();
            }

            if(ErrorLog != string.Empty)
                Jets.LogWarning(ErrorLog);
                
            return rootObject;
        }

        private static object RebuildObjectRecursively(PersistObject persistObject, PackageDataDecodeInfo packageInfo)
        {
            if(persistObject == null) return null;
            // IDS holds three numbers written by the encoder: instance ID, surrogate target ID and
            // descriptor ID. Fewer than three means the entry cannot be read, and it becomes null.
            int[] ids = PersistenceHelper.ParseIDS(persistObject.IDS);
            if(ids.Length < 3) return null;
            int instanceID = ids[0];
            int surrogateID = ids[1];
            int descriptorID = ids[2];

            // A surrogate is a repeat reference that carries the ID of an object encoded earlier,
            // so the same instance is returned and shared or circular references stay intact.
            // Example: with A.b = B and B.a = A, A is registered before B is built, so B.a
            // resolves to the A under construction.
            if(surrogateID > -1)
            {
                if(packageInfo.decodedObjects.ContainsKey(surrogateID))
                {
                    object surrogate = packageInfo.decodedObjects[surrogateID];

                    return surrogate;
                }

                ErrorLog += "Object marked as Surrogate, but wasn't encoded (yet)\n";
                return null; //error
            }

            if(instanceID == -1) return null; //empty PersistObject

            var dataDescriptor = packageInfo.GetObjectDescriptorByID(descriptorID);
            var objectType = packageInfo.GetObjectTypeByID(descriptorID);

            if(dataDescriptor == null || objectType == null)
            {
                ErrorLog += "RebuildDataRecursively ERROR: type/descriptor could not be found! (descriptor ID: " + descriptorID + ")\ndescriptor: " + dataDescriptor + "\nobjectType: " + objectType + "\n\n";
                return null;
            }

            // With invokeConstructers set, a public parameterless constructor is used when one
            // exists. Otherwise the object is created without running any constructor or field
            // initializer, so its fields start at their default values.
            object dataObject = null;
            if(InvokeConstructers)
            {
                ConstructorInfo ci = objectType.GetConstructor(Type.EmptyTypes);
                if(ci != null) dataObject = ci.Invoke(new object[0]);
            }

            if(dataObject == null) dataObject = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);

            if(dataObject == null)
            {
                ErrorLog += "RebuildDataRecursively ERROR: " + objectType.FullName + " could not be instantiated, callConstructer = " + InvokeConstructers;
                return null;
            }


            // Only class instances are registered, because the encoder only writes surrogates for
            // them; structs are rebuilt in full each time. Registering before the members are
            // filled is what lets cycles resolve.
            if(objectType.IsClass)
            {
                packageInfo.decodedObjects.Add(instanceID, dataObject); //register that this object has been encoded, further down might be a reference to this object
            }

            //check for iPersistDecodeNotifyable
            bool iNotifyable = PersistEnvironment.iPersistDecodeNotifyable.IsAssignableFrom(objectType);
            // PreDataSet runs before any member is assigned.
            if(iNotifyable)
            {
                ((IPersistDecodeNotifyable)dataObject).PreDataSet();
            }

            //check for IPersistCompleteNotifyable
            bool iCompleteNotifyable = PersistEnvironment.iPersistCompleteNotifyable.IsAssignableFrom(objectType);
            if(iCompleteNotifyable)
            {
                packageInfo.decodedNotifyables.Add((IPersistCompleteNotifyable)dataObject);
            }

            int primCount = 0, objCount = 0, collCount = 0;
            // Without field names the object is returned as created, which skips the defaulting
            // pass, RevertFromTable and PostDataSet.
            if(dataDescriptor.fieldNames == null) return dataObject;
            
            string[] primValues = null;
            if(persistObject.primitiveValues != null && persistObject.primitiveValues != string.Empty)
            {
                primValues = PersistenceHelper.SeparateValues(persistObject.primitiveValues);
            }

            int nameCount = dataDescriptor.fieldNames.Length;
            List<MemberInfo> memberInfos = new List<MemberInfo>(nameCount);
            // Primitive values, object references and collections are stored in three separate
            // arrays in descriptor order, so each kind keeps its own counter into its own array.
            for(int i = 0; i < nameCount; i++)
            {
                string fieldName = dataDescriptor.fieldNames[i];
                PersistDataType persistType = dataDescriptor.fieldTypes[i];
                
                // Fields are tried first; a property is looked up only when the package was
                // encoded with properties and no field of that name exists.
                MemberInfo memberInfo = objectType.GetFieldFromInheritanceChain(fieldName, PersistEnvironment.fieldFlags);
                if(packageInfo.includeProperties && memberInfo == null)
                {
                    try
                    {
                        memberInfo = objectType.GetPropertyFromInheritanceChain(fieldName, PersistEnvironment.propertyFlags);
                    }
                    catch(System.Exception e)
                    {
                        ErrorLog += e.Message + e.StackTrace + "\n\n";
                    }
                }

                if(memberInfo == null)
                {
                    ErrorLog += "RebuildDataRecursively ERROR: Field \"" + fieldName + "\" could not be found on type: " + objectType.FullName + "\n";
                    // The counter still advances for a member that no longer exists, so later
                    // values of the same kind stay aligned. Example: with fields a:prim, b:obj,
                    // c:prim and b missing, objCount moves to 1 and c still reads primValues[1].
                    switch(persistType)
                    {
                        case PersistDataType.coll: collCount++; break;
                        case PersistDataType.obj: objCount++; break;
                        case PersistDataType.prim: primCount++; break;
                    }
                    continue;
                }

                memberInfos.Add(memberInfo);

                switch(persistType)
                {
                    case PersistDataType.prim:
                        string primValue = primValues[primCount];
                        // The null marker leaves the member at the value it received when the
                        // object was created.
                        if(primValue != PersistEnvironment.nullPrimitive)
                            memberInfo.SetValue(dataObject, ParsePrimaryValue(primValue, memberInfo.GetFieldPropertyType()), ref ErrorLog);
                        primCount++;
                        break;
                    case PersistDataType.obj:
                        PersistObject objRef = persistObject.objectReferences[objCount];
                        object decodedObject = RebuildObjectRecursively(objRef, packageInfo);
                        // A null result, from an error or an empty entry, leaves the member
                        // untouched rather than setting it to null.
                        if(decodedObject != null)
                            memberInfo.SetValue(dataObject, decodedObject, ref ErrorLog);
                        objCount++;
                        break;
                    case PersistDataType.coll:
                        PersistCollection collection = persistObject.collections[collCount];
                        object decodedCollection = RebuildCollectionRecursively(collection, packageInfo);
                        if(decodedCollection != null)
                            memberInfo.SetValue(dataObject, decodedCollection, ref ErrorLog);
                        collCount++;
                        break;
                }
            }

            //find missing values (when reading older versions)
            var fieldsInfo = new List<MemberInfo>(objectType.GetFieldsFromInheritanceChain(PersistEnvironment.fieldFlags));
            // Only fields are checked here, not properties. A field the descriptor already filled,
            // or one that already holds a value, is left alone.
            foreach(var field in fieldsInfo)
            {
                if(memberInfos.Contains(field)) continue;

                //set all empty
                object value = field.GetValue(dataObject);
                if(value != null) continue;

                Type fieldType = field.GetFieldPropertyType();
                // A null list field becomes an empty list of the same element type, and a null
                // array becomes a zero-length array.
                if(fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == PersistEnvironment.genericListType)
                {
                    var typés = fieldType.GetGenericArguments();
                    if(typés != null && typés.Length > 0)
                    {
                        Type newType = PersistEnvironment.genericListType.MakeGenericType(typés[0]);
                        var list = (System.Collections.IList)Activator.CreateInstance(newType);
                        field.SetValue(dataObject, list, ref ErrorLog);
                    }
                }
                else if(fieldType.IsArray)
                {
                    Type elementType = fieldType.GetElementType();
                    if(elementType != null)
                    {
                        var array = Array.CreateInstance(elementType, 0);
                        field.SetValue(dataObject, array, ref ErrorLog);
                    }
                }
                else if(fieldType.IsPrimitive || fieldType.IsValueType)
                {
                    //could be bool, int variables, or enums.. dunno how to create an empty enum... maybe find first enum in list and use that?
                    continue;
                }
                else
                {
                    //posible other stuff that doesnt need initialization?
                }
            }

            
            // RevertFromTable takes the object by ref and may replace it; the encoder calls
            // ConvertFromTable on each object before reading it.
            PersistEnvironment.RevertFromTable(ref dataObject);
            
            // PostDataSet runs after all members are set and the defaulting pass is done.
            if(iNotifyable)
            {
                ((IPersistDecodeNotifyable)dataObject).PostDataSet();
            }
            

            return dataObject;
        }

        private static object RebuildCollectionRecursively(PersistCollection persistCollection, PackageDataDecodeInfo packageInfo)
        {
            if(persistCollection == null) return null;
            // Uses the same three-number IDS layout as objects, but these IDs index
            // decodedCollections.
            int[] ids = PersistenceHelper.ParseIDS(persistCollection.IDS);
            if(ids.Length < 3) return null;
            int instanceID = ids[0];
            int surrogateID = ids[1];
            int descriptorID = ids[2];

            // Surrogates resolve only to collections that are already finished, because a
            // collection is registered at the end, after its elements are built.
            if(surrogateID > -1)
            {
                if(packageInfo.decodedCollections.ContainsKey(surrogateID))
                {
                    object surrogate = packageInfo.decodedCollections[surrogateID];

                    return surrogate;
                }

                ErrorLog += "Object marked as Surrogate, but wasn't encoded (yet)\n";
                return null; //error
            }

            if(instanceID == -1) return null; //empty PersistObject
            

            var collectionDescriptor = packageInfo.GetCollectionDescriptorByID(descriptorID);

            if(collectionDescriptor == null)
            {
                ErrorLog += "RebuildCollectionRecursively ERROR: type/descriptor could not be found! (descriptor ID: " + descriptorID + ")\ndescriptor: NULL " + "\nrepresentingElementType: " + "Null " + "\n";
                return null;
            }

            //---- Get the variable to populate as an IEnumerable object
            object[] packageData = null;
            // Entries are strings for primitive elements and PersistObject or PersistCollection
            // entries otherwise. An element kind not listed here leaves packageData null, which
            // yields an empty collection.
            switch(collectionDescriptor.collectionElementType)
            {
                case PersistDataType.unknown:
                    Jets.LogWarning("RebuildCollectionRecursively ERROR: persistCollection.elementType set to \"Unknown\" !");
                    return null;

                case PersistDataType.prim:
                    packageData = PersistenceHelper.SeparateValues(persistCollection.primitiveValues);
                    break;

                case PersistDataType.obj:
                    packageData = persistCollection.objectReferences;
                    break;

                case PersistDataType.coll:
                    packageData = persistCollection.collections;
                    break;
            }

            //---- get element type that will be populated into collection
            Type elementType = PersistEnvironment.SlimTypeToNormalType(Type.GetType(collectionDescriptor.representingElementType));
            if(elementType == null)
            {
                ErrorLog += "RebuildCollectionRecursively ERROR: invalid elementType: " + collectionDescriptor.representingElementType + "\n";
                return null;
            }

            //---- Create IEnumerable (var implementation could be constructed like this:) List<elementType> || Array<elementType>
            object enumObject = null;
            // The encoder writes genericListTypeName for generic lists and the array's own type
            // name for arrays, so any other name is rebuilt as an array.
            if(collectionDescriptor.representingCollectionType == PersistEnvironment.genericListTypeName)
            {
                Type newType = PersistEnvironment.genericListType.MakeGenericType(elementType);
                var iList = (System.Collections.IList)Activator.CreateInstance(newType);
                if(packageData != null && packageData.Length > 0)
                {
                    for(int i = 0; i < packageData.Length; i++)
                    {
                        iList.Add(HandlePolymorphicElement(collectionDescriptor.collectionElementType, packageData, i, elementType, packageInfo));
                    }
                }
                enumObject = iList;
            }
            else
            {
                // The array length equals the number of stored entries, which is zero when there
                // is no data.
                var iList = Array.CreateInstance(elementType, packageData != null ? packageData.Length : 0);
                if(packageData != null && packageData.Length > 0)
                {
                    for(int i = 0; i < packageData.Length; i++)
                    {
                        iList.SetValue(HandlePolymorphicElement(collectionDescriptor.collectionElementType, packageData, i, elementType, packageInfo), i);
                    }
                }
                enumObject = iList;
            }

            if(enumObject != null)
                PersistEnvironment.RevertFromTable(ref enumObject);
            // Registered under its instance ID so later surrogates can reuse it. The encoder never
            // registers primitive collections, so those are never shared when decoded.
            packageInfo.decodedCollections.Add(instanceID, enumObject);

            return enumObject;
        }

        /// <summary>
        /// Dispatches one stored entry by element kind. Object and collection entries recurse, so
        /// nested lists and arrays rebuild to any depth; any other kind gives null.
        /// </summary>
        private static object HandlePolymorphicElement(PersistDataType collectionElementType, object[] elementData, int idx, Type elementType, PackageDataDecodeInfo packageDecodeInfo)
        {
            switch(collectionElementType)
            {
                case PersistDataType.prim:
                    return ParsePrimaryValue((string)elementData[idx], elementType);

                case PersistDataType.coll:
                    PersistCollection pCollection = (PersistCollection)elementData[idx];
                    object coll = RebuildCollectionRecursively(pCollection, packageDecodeInfo);
                    return coll;

                case PersistDataType.obj:
                    PersistObject pObject = (PersistObject)elementData[idx];
                    object obj = RebuildObjectRecursively(pObject, packageDecodeInfo);
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Parses stored text back into the member's type. The numeric Convert calls use the
        /// current culture, as does the ToString the encoder writes with. Enums are parsed by name,
        /// e.g. "Red". Types not listed, such as byte or char, return null.
        /// </summary>
        private static object ParsePrimaryValue(string data, Type type)
        {
            if(type == typeof(string)) return data;
            if(type == typeof(bool)) return Convert.ToBoolean(data);
            if(type.IsEnum) return Enum.Parse(type, data);
            if(type == typeof(float)) return Convert.ToSingle(data);
            if(type == typeof(double)) return Convert.ToDouble(data);
            if(type == typeof(short)) return Convert.ToInt16(data);
            if(type == typeof(int)) return Convert.ToInt32(data);
            if(type == typeof(long)) return Convert.ToInt64(data);
            if(type == typeof(ushort)) return Convert.ToUInt16(data);
            if(type == typeof(uint)) return Convert.ToUInt32(data);
            if(type == typeof(ulong)) return Convert.ToUInt64(data);
            return null;
        }
    }
}
