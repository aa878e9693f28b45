/*
 * Watches a set of connectors and decides when their connections are solved or must be undone.
 * While an object on layer 9 is inside its trigger, it checks every frame once no connector is
 * mid-move, and it checks once more when that object leaves. Connector i counts as right only when
 * its current connection is connections[i].
 */
using UnityEngine;

public class ConnectionChecker : MonoBehaviour 
{
    public Connector[] connectors;
    public Connection[] connections;

    private bool check;

    private void OnTriggerEnter(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            check = true;
        }
    }

    private void OnTriggerExit(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            check = false;
            CheckConnections();
        }
    }

    private void LateUpdate()
    {
        if(!check || Connector.connectorInProgress != null)
            return;

        CheckConnections();
    }

    private void CheckConnections()
    {
        int connectedCount = 0;
        int matchedCount = 0;
        for(int i = 0; i < this.connectors.Length; i++)
        {
            var current = this.connectors[i].currentConection;
            if(current && current.connected)
            {
                connectedCount ++;
                if(current == this.connections[i])
                    matchedCount++;
            }
        }

        // If all are connected but some are wrong, or the trigger was left with some still open,
        // every connector is undone; if all are connected and all are right, the connectors are
        // disabled so they stay put. For example, 3 connected with 2 matched disconnects all of
        // them.
        if((connectedCount == this.connectors.Length && connectedCount != matchedCount) || (!check && connectedCount < this.connectors.Length))
        {
            DisconnectAllConnections();
        }
        else if(connectedCount == this.connectors.Length && connectedCount == matchedCount)
        {
            StopAllConnections();
        }
    }

    private void DisconnectAllConnections()
    {
        foreach(var c in this.connectors)
        {
            if(c.currentConection != null)
                c.Disconnect();
        }
    }

    private void StopAllConnections()
    {
        foreach(var c in this.connectors)
        {
            c.enabled = false;
        }
    }
}
