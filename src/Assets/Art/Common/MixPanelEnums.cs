/// <summary>
/// Nested enums holding four fixed option sets: commitment, goal level, motivation and activity
/// tracker source, with no behaviour of their own.
/// </summary>
public class MixPanelEnums {

    public enum MP_commitment {
        ready,
        not_ready,
        dont_need
    }

    public enum MP_goal {
        low_goal,
        med_goal,
        high_goal
    }

    public enum MP_motivation {
        weightloss,
        live_healthier,
        reduce_risk,
        all_of_above
    }

    public enum MP_tracker {
        apple_health,
        google_fit,
        other
    }
}
