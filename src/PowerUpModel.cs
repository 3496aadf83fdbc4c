/*
 * Two enums with implicit zero-based values, so inserting or reordering members shifts the stored
 * number of every later member.
 */
using UnityEngine;

using Core.BinarySerializer;

public enum AchievementTypes {
    fuzzyCatchAchievement,
    fuzzyCatchAchievement10,
    fuzzyCatchAchievement50,
    fuzzyCatchAchievement200,
    flipAchievement,
    longWheelieAchievement,
    massacreAchievement,
    highFlier,
    fuzzyRun,
    medals50Achievement,
    medals100Achievement,
    medalsAllAchievement,
    createLevelAchievement,
    submitLevelAchievement
}

public enum AchievementSaveStyles {
    Additive,
    Subtractive,
    IfHigher
}
