/*
 * Turns an object graph into a PersistDataPackage made of PersistObject and PersistCollection
 * nodes plus per-type descriptors. EncodeDataPackage starts AnalyzeObjectRecursively on the root,
 * which recurses together with AnalyzeCollectionRecursively through members and elements. Each
 * node is numbered from counters in PackageDataAnalizeInfo, and class instances and non-primitive
 * collections are recorded so a second visit writes only a surrogate ID. GetDataDescriptor and
 * GetCollectionDescriptor build one descriptor per type, listing the saved members and their kind.
 * The decoder relies on this member order and on the split into primitive, object and collection
 * values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Util used by PersistableDataPackage to encode objects.
/// Doesnt re-encode references, maintains references. ie, circular references, reusing references to other objects.
/// </summary>
namespace JalteVex.Garvavik
{
    public static class PersistableDataEncoder
    {
        /// <summary>
        /// Static and shared by every encode; reset at the start of each EncodeDataPackage call.
        /// </summary>
        public static string ErrorLog = string.Empty;

        public static PersistDataPackage EncodeDataPackage(object dataObject, bool includeProperties = false)
        {
            // A null root returns null without touching ErrorLog.
            if(dataObject == null) return null;
            ErrorLog = string.Empty;
            
            PersistDataPackage package = new PersistDataPackage();
            PackageDataAnalizeInfo packageInfo = new PackageDataAnalizeInfo();
            package.includeProperties = includeProperties;
            packageInfo.includeProperties = includeProperties;

            package.rootElement = AnalyzeObjectRecursively(dataObject, packageInfo);

            package.objectDescriptors = new PersistObjectDescriptor[packageInfo.packageObjectDescriptors.Count];
            int count = 0;
            // Descriptors are copied out in dictionary order. Each carries its own uniqueID, which
            // is what the decoder keys on, so its position in the array does not matter.
            foreach(KeyValuePair<Type, PersistObjectDescriptor> kvp in packageInfo.packageObjectDescriptors)
            {
                package.objectDescriptors[count] = kvp.Value;
                count++;
            }

            package.collectionDescriptors = new PersistCollectionDescriptor[packageInfo.packageCollectionDescriptors.Count];
            count = 0;
            foreach(KeyValuePair<Type, PersistCollectionDescriptor> kvp in packageInfo.packageCollectionDescriptors)
            {
                package.collectionDescriptors[count] = kvp.Value;
                count++;
            }

            // EncodeComplete runs only after the whole graph and all descriptors are written.
            for(int i = 0; i < packageInfo.encodedNotifyables.Count; i++)
            {
                packageInfo.encodedNotifyables[i].EncodeComplete();
            }

            if(ErrorLog != string.Empty)
                Jets.LogWarning(ErrorLog);

            return package;
        }

        private static PersistObject AnalyzeObjectRecursively(object dataObject, PackageDataAnalizeInfo packageInfo)
        {
            if(dataObject == null) return null;
            
            //------------------------ get object / perform some required init
            PersistEnvironment.ConvertFromTable(ref dataObject);
            PersistObject persistObject = new PersistObject();
            // The counter advances for every node, surrogates included, so each PersistObject gets
            // a distinct instance ID.
            packageInfo.objectID++;
            int instanceID = packageInfo.objectID; //get ID for this instance(dataObject)
            int surogateTargetID = -1; //surrogate gets assigned when output: ID = -1, Surrogate > -1
            int descriptorID = -1;
            var dataObjectType = dataObject.GetType();
            // Only class instances are tracked for reuse, so a struct seen twice is written twice.
            // A hit stores the earlier instance ID as the surrogate target and writes no data,
            // leaving the descriptor ID at -1.
            if(dataObjectType.IsClass)
            {
                if(packageInfo.encodedObjects.ContainsKey(dataObject))
                {
                    surogateTargetID = packageInfo.encodedObjects[dataObject];
                    //store this ID as surrogate
                }
            }

            //------------------------ analyze (store)
            if(surogateTargetID == -1)
            {
                //check for iPersistEncodeNotifyable
                bool iNotifyable = PersistEnvironment.iPersistEncodeNotifyable.IsAssignableFrom(dataObjectType);
                if(iNotifyable)
                {
                    ((IPersistEncodeNotifyable)dataObject).PreDataGet();
                }

                //check for IPersistCompleteNotifyable
                bool iCompleteNotifyable = PersistEnvironment.iPersistCompleteNotifyable.IsAssignableFrom(dataObjectType);
                if(iCompleteNotifyable)
                {
                    packageInfo.encodedNotifyables.Add((IPersistCompleteNotifyable)dataObject);
                }

                // Registered before its members are analysed, so a member pointing back to this
                // object becomes a surrogate instead of recursing forever.
                if(dataObjectType.IsClass)
                {
                    packageInfo.encodedObjects.Add(dataObject, instanceID); //register that this object has been encoded, further down might be a reference to this object
                }
                var descriptor = GetDataDescriptor(dataObjectType, packageInfo);
                descriptorID = descriptor.uniqueID;

                //create all arrays
                int primCount = 0, objCount = 0, collCount = 0;
                // A first pass counts each kind so the three value arrays can be sized exactly.
                // The second pass fills them in descriptor order, which is the order the decoder
                // reads them back.
                for(int i = 0; i < descriptor.fieldTypes.Length; i++)
                {
                    switch(descriptor.fieldTypes[i])
                    {
                        case PersistDataType.prim: primCount++; break;
                        case PersistDataType.obj: objCount++; break;
                        case PersistDataType.coll: collCount++; break;
                    }
                }

                string[] primitiveValues = new string[primCount];
                PersistObject[] objRef = new PersistObject[objCount];
                PersistCollection[] collections = new PersistCollection[collCount];
                primCount = 0; objCount = 0; collCount = 0;

                // Members line up by index with descriptor.fieldTypes; names that could not be
                // resolved give null entries.
                var memberInfos = GetFieldMembersByDescriptor(descriptor, dataObjectType, packageInfo);
                for(int i = 0; i < memberInfos.Length; i++)
                {
                    var member = memberInfos[i];
                    if(member == null) continue;
                    var persistType = descriptor.fieldTypes[i];
                    
                    object fValue = member.GetValue(dataObject);
                    switch(persistType)
                    {
                        case PersistDataType.prim:
                            // Primitives are stored as their ToString text. Null values get marker
                            // values from PersistEnvironment, so the slot count still matches the
                            // descriptor.
                            primitiveValues[primCount] = fValue != null ? fValue.ToString() : PersistEnvironment.nullPrimitive;
                            primCount++;
                            break;
                        case PersistDataType.obj:
                            objRef[objCount] = fValue != null ? AnalyzeObjectRecursively(fValue, packageInfo) : PersistEnvironment.nullObject;
                            objCount++;
                            break;
                        case PersistDataType.coll:
                            collections[collCount] = fValue != null ? AnalyzeCollectionRecursively(fValue, packageInfo) : PersistEnvironment.nullCollection;
                            collCount++;
                            break;
                    }
                }

                persistObject.primitiveValues = PersistenceHelper.ConcatenateValues(primitiveValues);
                persistObject.objectReferences = objRef;
                persistObject.collections = collections;

                // PostDataGet runs after all members are read.
                if(iNotifyable)
                {
                    ((IPersistEncodeNotifyable)dataObject).PostDataGet();
                }
            }

            // Example: a first visit with instance 5 and descriptor 2 writes 5, -1, 2. A later
            // visit to the same object, as instance 9, writes 9, 5, -1.
            persistObject.IDS = PersistenceHelper.ConcatenateValues(instanceID.ToString(), surogateTargetID.ToString(), descriptorID.ToString());
            return persistObject;
        }

        /// <summary>
        /// Expects a non-null list or array; every caller checks for null before calling.
        /// </summary>
        private static PersistCollection AnalyzeCollectionRecursively(object dataObject, PackageDataAnalizeInfo packageInfo)
        {
            PersistEnvironment.ConvertFromTable(ref dataObject);
            
            //------------------ get object / perform some required init
            PersistCollection collection = new PersistCollection();
            packageInfo.collectionID++;
            int instanceID = packageInfo.collectionID;
            int surogateTargetID = -1; //surrogate gets assigned when output: ID = -1, Surrogate > -1
            int descriptorID = -1;
            // The lookup is by the collection object itself, so the same list instance reached
            // twice becomes a surrogate on the second visit.
            if(packageInfo.encodedCollections.ContainsKey(dataObject))
            {
                surogateTargetID = packageInfo.encodedCollections[dataObject];
                //store this ID as surrogate
            }

            if(surogateTargetID == -1)
            {
                var dataObjectType = dataObject.GetType();
                var descriptor = GetCollectionDescriptor(dataObjectType, packageInfo);
                descriptorID = descriptor.uniqueID;

                // Primitive collections are not registered, so every reference to one writes its
                // values again and the decoder builds separate copies.
                if(descriptor.collectionElementType != PersistDataType.prim)
                {
                    packageInfo.encodedCollections.Add(dataObject, instanceID); // we dont surrogate primitives
                }

                int count = 0;
                // Arrays implement IList, so both arrays and generic lists are read by index
                // through this branch.
                if(dataObject is System.Collections.IList)
                {
                    System.Collections.IList listType = (System.Collections.IList)dataObject;
                    switch(descriptor.collectionElementType)
                    {
                        case PersistDataType.prim:
                            // Diagnostic logging that fires only when the element type's full name
                            // is exactly slimVector3; it does not change the output.
                            if(descriptor.representingElementType == "slimVector3")
                            {
                                Jets.Log("slimVector3 found as PRIMITIVE!: " + listType.Count);
                            }
                            string[] primitiveValues = new string[listType.Count];
                            count = listType.Count;
                            // Counts down from Count - 1 to 0, writing each element to the same
                            // index, so order is preserved. Null primitive elements become null
                            // entries, not the null-primitive marker.
                            while(--count > -1)
                            {
                                primitiveValues[count] = listType[count] != null ? listType[count].ToString() : null;
                            }
                            collection.primitiveValues = PersistenceHelper.ConcatenateValues(primitiveValues);
                            break;
                        case PersistDataType.obj:
                            if(descriptor.representingElementType == "slimVector3")
                            {
                                Jets.Log("slimVector3 found as OBJECT!: " + listType.Count);
                            }
                            PersistObject[] objects = new PersistObject[listType.Count];
                            count = listType.Count;
                            while(--count > -1)
                            {
                                objects[count] = listType[count] != null ? AnalyzeObjectRecursively(listType[count], packageInfo) : null;
                            }
                            collection.objectReferences = objects;
                            break;
                        case PersistDataType.coll:
                            if(descriptor.representingElementType == "slimVector3")
                            {
                                Jets.Log("slimVector3 found as COLLECTION!: " + listType.Count);
                            }
                            PersistCollection[] collections = new PersistCollection[listType.Count];
                            count = listType.Count;
                            while(--count > -1)
                            {
                                collections[count] = listType[count] != null ? AnalyzeCollectionRecursively(listType[count], packageInfo) : null;
                            }
                            collection.collections = collections;
                            break;
                    }
                }
                else
                {
                    // Anything else still gets an IDS but no values.
                    ErrorLog += "WTF: it should be a list or array: " + dataObject.GetType().FullName + "\n";
                }
            }
            
            collection.IDS = PersistenceHelper.ConcatenateValues(instanceID.ToString(), surogateTargetID.ToString(), descriptorID.ToString());
            return collection;
        }

        #region Update PackageDataInfo
        /// <summary>
        /// Sorts a type into the three storage kinds. Example: int, an enum or string is prim;
        /// int[] or a generic list is coll; anything else, structs included, is obj.
        /// </summary>
        private static PersistDataType GetObjectPersistType(Type type)
        {
            if(type.IsPrimitive || type.IsEnum || type == typeof(string)) return PersistDataType.prim;
            if(type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == PersistEnvironment.genericListType)) return PersistDataType.coll;
            return PersistDataType.obj;
        }
    
        private static PersistObjectDescriptor GetDataDescriptor(Type objectType, PackageDataAnalizeInfo packageInfo)
        {
            // Descriptors are cached per runtime type, and a new one is registered before its
            // members are scanned.
            if(packageInfo.packageObjectDescriptors.ContainsKey(objectType))
                return packageInfo.packageObjectDescriptors[objectType];

            var descriptor = new PersistObjectDescriptor();
            descriptor.uniqueID = packageInfo.objectDescriptorID;
            packageInfo.packageObjectDescriptors.Add(objectType, descriptor);
            packageInfo.objectDescriptorID++;

            List<MemberInfo> fieldInfos = new List<MemberInfo>(objectType.GetFieldsFromInheritanceChain(PersistEnvironment.fieldFlags));
            
            if(packageInfo.includeProperties)
            {
                try
                {
                    var props = objectType.GetPropertiesFromInheritanceChain(PersistEnvironment.propertyFlags);
                    foreach(var prop in props)
                    {
                        var propDefined = Attribute.IsDefined(prop, PersistEnvironment.savableAttribute); // why would we want to encode undefined properties??

                        if(propDefined)
                        {
                            fieldInfos.Add(prop);
                        }
                    }
                }
                catch(System.Exception e)
                {
                    ErrorLog += e.Message + e.StackTrace + "\n\n";
                }
            }
            
            //count how many fields to package
            int savableCount = 0;
            var fieldNames = new List<string>();
            var fieldPersistTypes = new List<PersistDataType>();

            // A type found among the slim types in PersistEnvironment.normal_to_slim saves every
            // field collected. Any other type saves only members marked with savableAttribute.
            bool isSlimType = PersistEnvironment.normal_to_slim.ContainsValue(objectType);
            foreach(var field in fieldInfos)
            {
                Type sType = field.GetFieldPropertyType();

                bool savable = Attribute.IsDefined(field, PersistEnvironment.savableAttribute);
                if(!isSlimType && !savable) continue;

                fieldNames.Add(field.Name);
                fieldPersistTypes.Add(GetObjectPersistType(sType));
                savableCount++;
            }

            // The decoder passes this FullName to Type.GetType to recover the type.
            descriptor.representingInstanceType = objectType.FullName;
            descriptor.fieldNames = fieldNames.ToArray();
            descriptor.fieldTypes = fieldPersistTypes.ToArray();
            
            fieldNames = null; fieldPersistTypes = null;

            return descriptor;
        }

        private static MemberInfo[] GetFieldMembersByDescriptor(PersistObjectDescriptor descriptor, Type objectType, PackageDataAnalizeInfo packageInfo)
        {
            // Cached per descriptor, so the name lookup happens once per type in each encode.
            if(packageInfo.packageFieldMembers.ContainsKey(descriptor)) return packageInfo.packageFieldMembers[descriptor];

            List<MemberInfo> fieldInfos = new List<MemberInfo>();
            foreach(var name in descriptor.fieldNames)
            {
                MemberInfo info = objectType.GetFieldFromInheritanceChain(name, PersistEnvironment.fieldFlags);
                // Uses the same lookup as the decoder: a field first, and a property only when
                // properties are included.
                if(packageInfo.includeProperties && info == null)
                {
                    try
                    {
                        info = objectType.GetPropertyFromInheritanceChain(name, PersistEnvironment.propertyFlags);
                    }
                    catch(System.Exception e)
                    {
                        ErrorLog += e.Message + e.StackTrace + "\n\n";
                    }
                }

                if(info == null)
                {
                    ErrorLog += "MemberInfo Null! fieldName: " + name + ", dataObjectType: " + objectType.FullName + "\n";
                }

                // Null entries are kept so that index i still matches descriptor.fieldTypes[i].
                fieldInfos.Add(info);
            }
            MemberInfo[] members = fieldInfos.ToArray();
            packageInfo.packageFieldMembers.Add(descriptor, members);
            return members;
        }

        private static PersistCollectionDescriptor GetCollectionDescriptor(Type objectType, PackageDataAnalizeInfo packageInfo)
        {
            // Cached per collection type; for example, all int[] values share one descriptor.
            if(packageInfo.packageCollectionDescriptors.ContainsKey(objectType))
                return packageInfo.packageCollectionDescriptors[objectType];

            var descriptor = new PersistCollectionDescriptor();
            descriptor.uniqueID = packageInfo.collectionDescriptorID;
            packageInfo.packageCollectionDescriptors.Add(objectType, descriptor);
            packageInfo.collectionDescriptorID++;

            //determine slim type
            Type elementType = null;
            // Arrays record their own type name and lists record genericListTypeName, which the
            // decoder uses to choose between building an array or a list. The element type is
            // stored in slim form and mapped back by the decoder.
            if(objectType.IsArray)
            {
                elementType = PersistEnvironment.NormalTypeToSlimType(objectType.GetElementType());
                descriptor.representingCollectionType = objectType.FullName;
            }
            else if(objectType.IsGenericType && objectType.GetGenericTypeDefinition() == PersistEnvironment.genericListType)
            {
                elementType = PersistEnvironment.NormalTypeToSlimType(objectType.GetGenericArguments()[0]);
                descriptor.representingCollectionType = PersistEnvironment.genericListTypeName;
            }
            else
            {
                // Any other type stays marked unknown with no element type, and the decoder
                // returns null for such collections.
                descriptor.collectionElementType = PersistDataType.unknown;
            }

            //determine element type: primitive | object | collection
            if(elementType != null)
            {
                descriptor.collectionElementType = GetObjectPersistType(elementType);
                descriptor.representingElementType = elementType.FullName;
            }
            else
            {
                Jets.LogError("Elementype == null");
            }

            return descriptor;
        }
        #endregion
    }
}
