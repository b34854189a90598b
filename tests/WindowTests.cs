/*
 * Opens every UIView subclass in its assembly by reflection, calling the generic Create(object)
 * with null. It checks that the view has a Root and that every private GameObject or GameObject[]
 * field found on the type is filled. A node path that resolves to nothing therefore fails as "…
 * was not found".
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using SC.View;
using UnityEngine;
using Xunit;

public class WindowTests
{
    /// <summary>
    /// Built by reflection, so a new window class is tested with no change here.
    /// </summary>
    public static TheoryData<string> Windows()
    {
        var data = new TheoryData<string>();
        foreach (var type in typeof(UIView).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(UIView))))
        {
            data.Add(type.FullName);
        }
        return data;
    }

    [Theory]
    [MemberData(nameof(Windows))]
    public void EveryWindowOpensWithEveryNodeItLooksUp(string typeName)
    {
        // Clears the scene and the statics World resets, so each window opens alone.
        World.NewScene();
        var type = typeof(UIView).Assembly.GetType(typeName);
        var view = typeof(UIView).GetMethod("Create", new[] { typeof(object) }).MakeGenericMethod(type).Invoke(null, new object[] { null });

        var root = (GameObject)typeof(UIView).GetProperty("Root", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        Assert.NotNull(root);
        foreach (var field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
        {
            var value = field.GetValue(view);
            if (field.FieldType == typeof(GameObject))
            {
                Assert.True(value != null, field.Name + " was not found");
            }
            else if (field.FieldType == typeof(GameObject[]))
            {
                // Every element of a node array must be found, not just the array itself.
                Assert.All(((IEnumerable)value).Cast<GameObject>(), node => Assert.True(node != null, field.Name + " was not found"));
            }
        }
    }
}
