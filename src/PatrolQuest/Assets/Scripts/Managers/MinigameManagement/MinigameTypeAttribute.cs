/*
 * Tags classes with the minigame type they implement. Provides reflection helpers to list every
 * tagged type in the loaded assemblies and to read one attribute from a type, method or member.
 */
using System;
using UnityEngine;
using System.Linq;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    public class MinigameTypeAttribute : System.Attribute
    {
        #region Properties

        public MinigameTypes MinigameType { get; private set; }

        #endregion

        #region Methods

        public MinigameTypeAttribute(MinigameTypes minigameType)
        {
            MinigameType = minigameType;
        }

        #endregion
    }

    public static class MinigameTypeHelper
    {
        /// <summary>
        /// Scans every type in every loaded assembly and logs each tagged type's minigame type,
        /// using the error log level.
        /// </summary>
        public static void ListAllTypeBindings()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            var allBoundTypes = from assembly in assemblies
                                from type in assembly.GetTypes()
                                select type;

            var minigames = from boundType in allBoundTypes
                            where Attribute.IsDefined(boundType, typeof(MinigameTypeAttribute))
                            select boundType;

            foreach (var minigame in minigames)
            {
                var attr =
                    minigame.GetCustomAttributes(typeof(MinigameTypeAttribute), true).First() as MinigameTypeAttribute;
                Debug.LogErrorFormat("Minigame: {0}", attr.MinigameType.ToString());
            }
        }

        /// <summary>
        /// Returns null when the attribute is not applied.
        /// </summary>
        public static T GetAttribute<T>(this Type type) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(type, typeof(T));
        }

        /// <summary>
        /// Chosen for MethodInfo arguments, since it is more specific than the MemberInfo overload.
        /// </summary>
        public static T GetAttribute<T>(this System.Reflection.MethodInfo methodInfo) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(methodInfo, typeof(T));
        }

        public static T GetAttribute<T>(this System.Reflection.MemberInfo memberInfo) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(memberInfo, typeof(T));
        }
    }
}
