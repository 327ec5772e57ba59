/*
 * Holds named story variables in one list and finds them by name with a linear scan that stops at
 * the first match. AddVariable inserts or overwrites an entry. The typed getters return a value
 * only when the stored type matches both the caller's type and the getter's own type name, and
 * otherwise fall back to 0, false or an empty string.
 */
using FullSerializer;
using UnityEngine;

public class StoryDataStoreContainer
{
    [fsProperty]
    BetterList<StoryDataStoreVariable> variables = new BetterList<StoryDataStoreVariable>();

    /// <summary>
    /// An existing name keeps its list position but has both type and value replaced, so a name can
    /// change type.
    /// </summary>
    public void AddVariable(string name, string type, object value)
    {
        StoryDataStoreVariable variable = null;
        for(int i = 0; i < variables.size; ++i)
        {
            if (name.StringCompare(variables[i].name))
            {
                variable = variables[i];
                break;
            }
        }

        if(variable == null)
        {
            variable = new StoryDataStoreVariable();
            variable.name = name;
            variables.Add(variable);
        }

        variable.type = type;
        variable.value = value;
    }


    public long GetIntVariableValue(string name, string type)
    {
        StoryDataStoreVariable variable = GetVariable(name);
        if (variable != null && variable.type.StringCompare(type) && variable.type.StringCompare(StoryVariableHelper.intString))
        {
            // This unboxes directly, so an "integer" entry must hold a boxed long; a boxed int
            // would throw InvalidCastException.
            return (long)variable.value;
        }
        return 0;
    }

    public double GetNumberVariableValue(string name, string type)
    {
        StoryDataStoreVariable variable = GetVariable(name);
        if (variable != null && variable.type.StringCompare(type) && variable.type.StringCompare(StoryVariableHelper.numberString))
        {
            return (double)variable.value;
        }
        return 0;
    }

    public bool GetBoolVariableValue(string name, string type)
    {
        StoryDataStoreVariable variable = GetVariable(name);
        if (variable != null && variable.type.StringCompare(type) && variable.type.StringCompare(StoryVariableHelper.boolString))
        {
            return (bool)variable.value;
        }
        return false;
    }

    public string GetStringVariableValue(string name, string type)
    {
        StoryDataStoreVariable variable = GetVariable(name);
        if (variable != null && variable.type.StringCompare(type) && variable.type.StringCompare(StoryVariableHelper.stringString))
        {
            return (string)variable.value;
        }
        return string.Empty;
    }

    public void RemoveVariable(string name)
    {
        for (int i = 0; i < variables.size; ++i)
        {
            if (name.StringCompare(variables[i].name))
            {
                variables.RemoveAt(i);
                // Stopping right after removal means only the first entry with that name is
                // removed.
                break;
            }
        }
    }

    private StoryDataStoreVariable GetVariable(string name)
    {
        for (int i = 0; i < variables.size; ++i)
        {
            if (name.StringCompare(variables[i].name))
            {
                return variables[i];
            }
        }

        return null; 
    }
}

public class StoryDataStoreVariable
{
    public string name;
    public string type;
    public object value;
}
