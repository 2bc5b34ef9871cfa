/*
 * Panel class adding nothing to UIPanelFunc; all behaviour is inherited.
 */
using UnityEngine;

public class UIDisable : UIPanelFunc {

}
