// Stand-in for Stripe.js (https://js.stripe.com/v3/): Stripe(key), elements().create('card') with mount/on('change'),
// and createToken(card). Tokens come from this server, which declines unless a test has called POST /stubs/stripe/approve.
(function () {
    var tokensUrl = new URL('stripe/tokens', document.currentScript ? document.currentScript.src : location.origin + '/stubs/').href;
    function luhn(digits) {
        var sum = 0;
        for (var i = 0; i < digits.length; i++) {
            var d = +digits[digits.length - 1 - i];
            if (i % 2 === 1) { d *= 2; if (d > 9) d -= 9; }
            sum += d;
        }
        return sum % 10 === 0;
    }

    function CardElement() {
        this.handlers = {};
        this.state = { elementType: 'card', empty: true, complete: false, error: undefined };
    }
    CardElement.prototype.on = CardElement.prototype.addEventListener = function (name, handler) {
        (this.handlers[name] = this.handlers[name] || []).push(handler);
        return this;
    };
    CardElement.prototype.emit = function (name, event) {
        (this.handlers[name] || []).forEach(function (h) { h(event); });
    };
    CardElement.prototype.mount = function (target) {
        var host = typeof target === 'string' ? document.querySelector(target) : target;
        if (!host) throw new Error('Stripe stand-in: mount target not found: ' + target);
        var input = this.input = document.createElement('input');
        input.name = 'cardnumber';
        input.autocomplete = 'cc-number';
        input.inputMode = 'numeric';
        input.placeholder = 'Card number';
        input.style.cssText = 'border:0;width:100%;background:transparent;outline:none';
        host.innerHTML = '';
        host.appendChild(input);
        var self = this;
        input.addEventListener('input', function () { self.update(); });
        this.emit('ready', { elementType: 'card' });
    };
    CardElement.prototype.update = function () {
        var raw = this.input.value, digits = raw.replace(/\s/g, '');
        var error;
        if (/\D/.test(digits) || (digits.length >= 13 && digits.length <= 19 && !luhn(digits)) || digits.length > 19)
            error = { type: 'validation_error', code: 'invalid_number', message: 'Your card number is invalid.' };
        this.state = {
            elementType: 'card', empty: digits.length === 0, error: error,
            complete: !error && digits.length >= 13 && luhn(digits), brand: digits[0] === '4' ? 'visa' : 'unknown'
        };
        this.emit('change', this.state);
    };
    CardElement.prototype.clear = function () { if (this.input) { this.input.value = ''; this.update(); } };
    CardElement.prototype.focus = function () { if (this.input) this.input.focus(); };
    CardElement.prototype.unmount = CardElement.prototype.destroy = function () {
        if (this.input && this.input.parentNode) this.input.parentNode.removeChild(this.input);
        this.input = null;
    };

    window.Stripe = function (publishableKey) {
        return {
            elements: function () {
                return { create: function (type) { if (type !== 'card') throw new Error('Stripe stand-in: only card elements'); return new CardElement(); } };
            },
            createToken: function (card) {
                if (!card || !card.state.complete)
                    return Promise.resolve({ error: { type: 'validation_error', code: 'incomplete_number', message: 'Your card number is incomplete.' } });
                var digits = card.input.value.replace(/\s/g, '');
                return fetch(tokensUrl, {
                    method: 'POST', headers: { 'Content-Type': 'application/json' },
                    body: JSON.stringify({ key: publishableKey, last4: digits.slice(-4) })
                }).then(function (r) { return r.json(); });
            }
        };
    };
})();
