// Browser functions that the client calls through IJSRuntime.
window.PageLocker = {
    lock: () => document.body.classList.add('page-locked'),
    unlock: () => document.body.classList.remove('page-locked')
};

window.OnScrollEvent = () => {
    const error = document.querySelector('.validation-message, .validation-errors');
    if (error) error.scrollIntoView({ block: 'center' }); else window.scrollTo(0, 0);
};

// Card payments over Stripe.js: reports the card's state, then hands the token (or the error) back to .NET.
window.PaymentGateway = (() => {
    let stripe, card;
    return {
        init: (settings, dotNet) => {
            stripe = Stripe(settings.publicKey);
            card = stripe.elements().create('card');
            card.mount(settings.cardDivId);
            card.on('change', e => dotNet.invokeMethodAsync('CardState', e.complete && !e.error));
        },
        createToken: async dotNet => {
            const result = await stripe.createToken(card);
            if (result.error) {
                await dotNet.invokeMethodAsync('ProcessingError', result.error.message);
                return null;
            }
            await dotNet.invokeMethodAsync('TokenReceived', result.token.id);
            return result.token.id;
        }
    };
})();

// Google Tag Manager: events go to window.dataLayer; no container script is fetched.
window.Gtm = {
    push: data => (window.dataLayer = window.dataLayer || []).push(data),
    loadContainer: id => window.Gtm.push({ 'gtm.start': Date.now(), event: 'gtm.js', container: id })
};
