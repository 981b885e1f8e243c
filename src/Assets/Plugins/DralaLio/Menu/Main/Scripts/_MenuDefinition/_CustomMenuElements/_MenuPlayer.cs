/*
 * Gives a menu player a settable id, name and JoinScreenPlayer model.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


public interface IPlayerMenu { int PlayerId { get; set; } string Name { get; set; } JoinScreenPlayer MenuModel { get; set; } }
