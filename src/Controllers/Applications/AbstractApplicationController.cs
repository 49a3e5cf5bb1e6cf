/*
 * Base for application controllers: a settable OnExit callback and no behaviour of its own.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Controllers.Applications
{
    public abstract class AbstractApplicationController : MonoBehaviour
    {
        public Action OnExit { get; set; }
    }
}
