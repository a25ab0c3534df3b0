/*
 * Adds no members; it keeps only behaviour inherited from GameObj.
 */
using UnityEngine;

public class Character : GameObj {

}
