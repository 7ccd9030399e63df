using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;

using BradeNor.Collections;

namespace BradeNor.Reflection
{
	/// <summary>
	/// Provides methods to load and sort data about .Net assemblies
	/// </summary>
	public static class AssemblyTypeLoader
	{
		/// <summary>
		/// Gets a reference to the core CLR assembly
		/// </summary>
		/// <returns>References abstract representation of the core CLR library.</returns>
		public static Assembly GetMsCorLib()
		{
			return Assembly.GetAssembly(typeof(object));
		}

		/// <summary>
		/// Locates the path to the MsCorlib.dll assembly.
		/// </summary>
		/// <returns>Returns the directory containing the core framework DLLs.</returns>
		public static string LocateMsCorlibPath()
		{
			Assembly msCorLib = null;
			string filePath = string.Empty;
			string dirPath = string.Empty;

			msCorLib = Assembly.GetAssembly(typeof(object));
			// CodeBase is a URI; its local path is the file path that Path.GetDirectoryName can
			// split.
			filePath = new Uri(msCorLib.CodeBase).LocalPath;
			dirPath = Path.GetDirectoryName(filePath);
			filePath = null;
			msCorLib = null;

			return dirPath;
		}

		/// <summary>
		/// Gets the .Net Framework assemblies which are installed on the current machine.
		/// </summary>
		/// <returns>
		/// Returns a list of the current .Net Framework assemblies which are installed on the computer.
		/// </returns>
		public static List<Assembly> GetNetFrameworkDllList()
		{
			string[] files = null;
			List<Assembly> returnResult = null;
			Assembly loadedAssembly = null;
			Assembly baseAssembly = null;

			baseAssembly = Assembly.GetAssembly(typeof(object));
			// Every DLL beside the core library is tried, so the scan covers only the framework
			// directory of the running runtime.
			files = Directory.GetFiles(AssemblyTypeLoader.LocateMsCorlibPath(), "*.dll");
			returnResult = new List<Assembly>();
			foreach(string dll in files)
			{
				// Check to make sure it1s a dll assembly
				try { loadedAssembly = Assembly.LoadFile(dll); }
				catch { loadedAssembly = null; }

				// Record this assembly if it is load able and was 
				// built against the current version of the CLR
				if(loadedAssembly != null && loadedAssembly.ImageRuntimeVersion == baseAssembly.ImageRuntimeVersion)
					returnResult.Add(loadedAssembly);
			}
			Array.Clear(files, 0, files.Length);
			files = null;
			loadedAssembly = null;

			return returnResult;
		}

		/// <summary>
		/// Gets the list of types published from a target assembly.
		/// </summary>
		/// <param name="assemblyToLoadFrom">
		/// A reference to an assembly object to load a list of publish types from.
		/// </param>
		/// <returns>Returns an array of types.</returns>
		public static Type[] GetSortedTypesList(Assembly assemblyToLoadFrom)
		{
			if(assemblyToLoadFrom == null) throw new ArgumentNullException("assemblyToLoadFrom");

			Type[] initialData = assemblyToLoadFrom.GetTypes();
			int totalItems = initialData.Length;
			string[] keyValues = new string[totalItems];

			for(int index = 0; index < totalItems; index++) 
				keyValues[index] = initialData[index].FullName;
			// Sorting the names array with the types array as the paired items reorders the types
			// by full name, so the result is alphabetical.
			Array.Sort(keyValues, initialData);
			Array.Clear(keyValues, 0, keyValues.Length);
			keyValues = null;

			return initialData;
		}

		/// <summary>
		/// Sorts an assemblies types into a dictionary by namespace.
		/// </summary>
		/// <param name="assembly">A reference to an assembly to load types from.</param>
		/// <returns>
		/// Returns an <see cref="OrderedDictionary"/> containing the types sorted by namespace identifier.
		/// </returns>
		public static OrderedDictionary SortIntoNamespaces(Assembly assembly)
		{
			if(assembly == null) throw new ArgumentNullException("assembly");

			OrderedDictionary map = new OrderedDictionary();
			Type[] listOfTypes = GetSortedTypesList(assembly);
			List<Type> classList = null;

			foreach(Type type in listOfTypes)
			{
				// Only public, visible, namespaced types are grouped; types in the global
				// namespace have a null namespace and are left out.
				if(type.Namespace != null && type.IsPublic == true && type.IsSpecialName == false && type.IsVisible == true)
				{
					// The OrderedDictionary indexer returns null for a missing key, so this check
					// decides whether a namespace gets a new list.
					if(map[type.Namespace] == null)
					{
						classList = new List<Type>();
						map.Add(type.Namespace, classList);
					}
					else classList = (List<Type>)map[type.Namespace];

					// The input is already sorted by name, so each list keeps the types in
					// alphabetical order and namespaces appear in the order first met.
					if(classList.Contains(type) == false) classList.Add(type);
				}
			}

			return map;
		}

		/// <summary>
		/// Creates a hierarchy tree of quick-reference keys for namespaces, each of which contains a 
		/// <see cref="List{T}"/> collection of types for the given namespace for fast retrival of 
		/// assembly types and namespaces.
		/// </summary>
		/// <param name="assembly">Reference to assembly to create tree from.</param>
		/// <returns>Returns a hierarchy tree of quick-reference keys for each namespace in the assembly.</returns>
		public static Hashtable CreateTypeTree(Assembly assembly)
		{
			Type[] listOfTypes = null;
			Hashtable returnResult = null;
			Hashtable root = null;
			List<Type> collection = null;
			string[] nameSpaceTree = null;
			string[] partTree = null;
			int totalParts = 0;
			int currentPart = 0;

			// Load the complete list of types in this assembly
			listOfTypes = assembly.GetTypes();
			nameSpaceTree = GetOrderedNamespaceList(listOfTypes);

			// Build an unpopulated hierarchy tree of all the namespaces. 
			// This will show all sub levels of a namespace branch even
			// if there are no local types for that branch. We want to show the
			// entire scope of the assembly types even if all of the namespace 
			// branches do not contain the same types.
			returnResult = new Hashtable();
			foreach(string nameSpace in nameSpaceTree)
			{
				// Each namespace becomes a chain of nested tables, so "A.B.C" creates keys A, then
				// B under A, then C under B.
				partTree = nameSpace.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				root = returnResult;
				totalParts = partTree.Length;
				for(currentPart = 0; currentPart < totalParts; currentPart++)
				{
					if(root.ContainsKey(partTree[currentPart]) == false)
						root.Add(partTree[currentPart], new Hashtable());
					root = (Hashtable)root[partTree[currentPart]];
				}
				Array.Clear(partTree, 0, partTree.Length);
			}

			// Enlist all of the types that we found in this assembly and assign the list 
			// to the last namespace referenced in the type tree. One or more of the branches
			// might contain no collection of types meaning that we only include namespace 
			// hierarchy openings but no class types in our tree of namespaces.
			foreach(Type type in listOfTypes)
			{
				if(type.Namespace != null && type.IsPublic == true)
				{
					// Splitting the full name leaves the type name last, so the walk stops one
					// part short and lands on the table of the type's namespace.
					partTree = type.FullName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
					root = returnResult;
					totalParts = partTree.Length;
					for(currentPart = 0; currentPart < totalParts - 1; currentPart++)
						root = (Hashtable)root[partTree[currentPart]];

					// The "TypesList" key sits beside the child namespace tables, so a namespace
					// part with that exact name would clash with it.
					collection = (List<Type>)root["TypesList"];
					if(collection == null)
					{
						collection = new List<Type>();
						root.Add("TypesList", collection);
					}
					collection.Add(type);
				}
			}

			Array.Clear(listOfTypes, 0, listOfTypes.Length);
			Array.Clear(nameSpaceTree, 0, nameSpaceTree.Length);

			root = null;
			nameSpaceTree = null;
			listOfTypes = null;

			return returnResult;
		}

		/// <summary>
		/// Gets a set of unique, ordered namespaces from a list of types.
		/// </summary>
		/// <param name="listOfTypes">A collection of types to scan for namespaces</param>
		/// <returns>Returns an ordered list of namespaces from a list of types.</returns>
		public static string[] GetOrderedNamespaceList(Type[] listOfTypes)
		{
			UniqueStringCollection namespaceSet = null;
			string[] returnResult = null;
			int totalTypes = 0;
			int currentType = 0;

			totalTypes = listOfTypes.Length;
			// This array is replaced below by the sorted set, so its size does not limit the
			// result.
			returnResult = new string[totalTypes];
			namespaceSet = new UniqueStringCollection();
			for(currentType = 0; currentType < totalTypes; currentType++)
			{
				if(listOfTypes[currentType].Namespace != null && listOfTypes[currentType].IsPublic == true)
					namespaceSet.Add(listOfTypes[currentType].Namespace);
			}
			// Sorting the unique set yields parents before children, since "A" sorts before "A.B".
			namespaceSet.Sort();
			returnResult = namespaceSet.ToArray();
			namespaceSet.Dispose();
			namespaceSet = null;

			return returnResult;
		}
	}
}
