/*
 * Extends the shared racer data with the order, teams, question responses and answers,
 * deliverables, referral codes, and add-on selections along with deleted and restored add-on ids.
 * Every list starts empty.
 */
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.Questions;
using PeldaNia.Domain.Models.Referrals;
using PeldaNia.Domain.Models.Teams;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventRaceRacers
{
    public class EventRaceRacersModel : BaseEventRaceRacersModel
    {
        public OrderModel Order { get; set; }
        /// <summary>
        /// Teams, Deliverables and ReferralCodes are fields rather than properties, so
        /// System.Text.Json skips them unless field inclusion is enabled.
        /// </summary>
        public List<TeamRacerModel> Teams = new List<TeamRacerModel>();
        public List<QuestionAnswerResponseModel> Responses { get; set; } = new List<QuestionAnswerResponseModel>();
        public List<QuestionAnswerModel> Answers { get; set; } = new List<QuestionAnswerModel>();
        public List<OrderDeliverableModel> Deliverables = new List<OrderDeliverableModel>();
        public List<ReferralCodeModel> ReferralCodes = new List<ReferralCodeModel>();

        public List<SelectedAddonsModel> SelectedAddonsModelList { get; set; } = new List<SelectedAddonsModel>();
        /// <summary>
        /// Both lists hold int ids and start empty, and this class does not stop the same id from
        /// appearing in both.
        /// </summary>
        public List<int> DeletedAddonsList { get; set; } = new List<int>();
        public List<int> RestoredAddonsList { get; set; } = new List<int>();
    }
}
