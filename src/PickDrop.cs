/*
 * A pickup or drop point trigger that calls its registered Action every physics step while any
 * collider whose root is tagged Player stays inside. GameController registers and unregisters the
 * handlers, which decide what arriving means.
 */
using UnityEngine;
using System;

// Компонент для точек подобрать/высадить.
public class PickDrop : MonoBehaviour
{
    private Action cbArrived; // таксист "подъехал"
    [Tooltip("Адрес в формате Z, YYYYY street(avenu)\nгде Z - номер дома, YYYYY - ноазвание улицы")]
    public string address = "Не задан!!!!";

    void OnTriggerStay(Collider other)
    {
        if (other.transform.root.CompareTag("Player"))
        {
            if (cbArrived != null)
            {
                cbArrived();
            }
        }
    }

    public void RegisterArrivedCallback(Action cb)
    {
        cbArrived += cb;
    }
    public void UnregisterArrivedCallback(Action cb)
    {
        // Each -= removes one registration of that handler.
        cbArrived -= cb;
    }
}
