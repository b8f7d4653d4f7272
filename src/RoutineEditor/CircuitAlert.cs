/*
 * Shows a list of circuits as buttons and passes the chosen one to CircuitDataAlert. Open builds
 * one ListElement per Cycle under ListObj and records it in both _circuitItems and the base
 * _elements list, then opens the alert. Close destroys those elements, so each Open starts from an
 * empty list. Init sets Instance and CleanUp clears it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RoutineEditor
{
    public class CircuitAlert : dranevel.UI.UIAlert
    {
        public static CircuitAlert Instance = null;
        public RectTransform ListObj;
        public ListElement ItemPrefab;

        private List<ListElement> _circuitItems;

        protected override void Init()
        {
            base.Init();

            _circuitItems = new List<ListElement>();
            Instance = this;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            Instance = null;
        }

        public override void Close()
        {
            base.Close();

            // Each item leaves _elements before it is destroyed, so the base list holds no
            // destroyed element.
            while (_circuitItems.Count > 0)
            {
                _elements.Remove(_circuitItems[0]);
                Destroy(_circuitItems[0].gameObject);
                _circuitItems.RemoveAt(0);
            }
        }

        public void Open(List<Cycle> circuits)
        {
            for (int i =0; i<circuits.Count; i ++)
            {
                var listElement = Instantiate(ItemPrefab, Vector3.zero, Quaternion.identity) as ListElement;
                listElement.transform.SetParent(ListObj, false);
                // The circuit UID becomes the element's GameObject name, and ListElement passes
                // that name back to Selected.
                listElement.Initialize(circuits[i].Name, circuits[i].UID);
                listElement.selected += Selected;
               
                _circuitItems.Add(listElement);
                _elements.Add(listElement);
            }
            base.Open();
        }

        private void Selected(string id)
        {
            CircuitDataAlert.Instance.Open(id);
        }
    }
}
