/*
 * Attack step that takes towers sorted by energy and returns the resulting messages.
 */
using System.Collections.Generic;

namespace MainComponents
{
    interface IAttack
    {
        List<BaseMessage> UpdateAttack(BaseObject[] towers_sorted_by_energy);
    }
}
