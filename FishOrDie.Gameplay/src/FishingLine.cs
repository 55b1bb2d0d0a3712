using UnityEngine;

namespace FishOrDie.Gameplay
{
}
